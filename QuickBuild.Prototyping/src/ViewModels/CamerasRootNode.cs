/*
 * Shows the camera list as an explorer root node whose children track the cameras service's camera
 * infos. The constructor subscribes to that list's change set: each added camera info becomes a
 * CameraNode passed to AddChild, and each removed one is passed to RemoveChild, which in turn
 * fires OnRemovingChild to close the node's document. Each camera node carries two commands built
 * in CreateCameraNode: one opens a camera document and one removes the camera. The Add command
 * comes from the shared camera command factory.
 */
using System;
using System.Composition;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Services;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using QuickBuild.Workspace.Explorer;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    /// <summary>
    /// Explorer root for cameras; the display name is re-read from resources whenever the
    /// localization changes.
    /// </summary>
    public sealed class CamerasRootNode : ExplorerNode, IRootExplorerNode
    {
        #region Fields

        private const string _settingKey = "Cameras";
        private readonly IDocumentService _documentService;
        private readonly ICamerasService _camerasService;
        private readonly ICameraIcons _cameraIcons;
        private readonly IImageDbService _imageDbService;
        private readonly IApplicationUI _applicationUI;

        #endregion

        /// <summary>
        /// The scheduler is an optional composition import, so it may be null; it is passed
        /// unchanged to the base class and to every camera node.
        /// </summary>
        public CamerasRootNode(
            IDocumentService documentService,
            ICamerasService camerasService,
            ICameraIcons cameraIcons,
            IImageDbService imageDbService,
            IApplicationUI applicationUI,
            ISettingsService settingsService,
            [Import(AllowDefault = true)] IScheduler scheduler = null)
            : base(applicationUI, settingsService, _settingKey, scheduler)
        {
            _documentService = documentService;
            _camerasService = camerasService;
            _cameraIcons = cameraIcons;
            _imageDbService = imageDbService;
            _applicationUI = applicationUI;
            Name = Properties.Resources.CamerasExplorerNodeName;
            IsExpanded = true;

            // Replace changes are filtered out, so replacing an item in the camera list neither
            // creates a new node nor removes the old one; only adds and removes reach the tree.
            camerasService.CameraInfos.ToObservableChangeSet()
                .WhereReasonsAreNot(ListChangeReason.Replace)
                .Transform(x => CreateCameraNode(x, scheduler))
                .ActOnEveryObject(AddChild, RemoveChild);

            Add = CamerasCommands.AddCameraCommand(camerasService, cameraIcons, imageDbService, applicationUI);
        }

        #region Properties

        /// <summary>
        /// Position of this root among the explorer roots; the communications root uses 4.
        /// </summary>
        public int Order => 1;

        public ICommand Add { get; }

        #endregion

        /// <summary>
        /// The cast holds because this class adds children only through the camera change-set
        /// pipeline, which yields CameraNode instances.
        /// </summary>
        protected override void OnRemovingChild(IExplorerNode node)
        {
            base.OnRemovingChild(node);
            _documentService.RemoveDocument(((CameraNode) node).RelatedDocumentId);
        }

        private CameraNode CreateCameraNode(ICameraInfo cameraInfo, IScheduler scheduler)
        {
            // The first command opens a camera document only while the camera is connected; for a
            // disconnected camera it does nothing. The second command closes the camera's document
            // by its id string and then removes the camera from the service, which sends the
            // removal back through the change set to RemoveChild.
            return new CameraNode(
                _cameraIcons,
                cameraInfo,
                _applicationUI,
                ReactiveCommand.Create<object>(_ =>
                {
                    if (cameraInfo.IsConnected)
                    {
                        _documentService.AddDocument(new CameraDocumentViewModel(_camerasService, cameraInfo,
                            _imageDbService, _applicationUI));
                    }
                }),
                ReactiveCommand.Create(() =>
                {
                    _documentService.RemoveDocument(cameraInfo.Id.ToString());
                    _camerasService.RemoveCamera(cameraInfo);
                }),
                scheduler);
        }

        protected override void OnLocalizationChanged(object sender, LocalizationChangedEventArgs e)
        {
            Name = Properties.Resources.CamerasExplorerNodeName;
        }
    }
}
