using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Input;
using DynamicData.Binding;
using QuickBuild.Prototyping.Services;
using QuickBuild.Services;
using QuickBuild.Workspace.Explorer;

namespace QuickBuild.Prototyping.ViewModels
{
    /// <summary>
    /// Explorer node for one camera; renaming the node renames the camera, and the icon follows
    /// the camera's connection.
    /// </summary>
    public class CameraNode : ExplorerNode, IRenameExplorerNode
    {
        private readonly ICameraInfo _cameraInfo;

        public CameraNode(ICameraIcons cameraIcons, ICameraInfo cameraInfo, IApplicationUI appUI,
            ICommand executeCommand, ICommand removeCommand, IScheduler scheduler = null)
            : base(appUI, null, null, scheduler)
        {
            _cameraInfo = cameraInfo;
            Name = cameraInfo.Name;
            Description = cameraInfo.Model;
            Execute = executeCommand;
            Remove = removeCommand;

            cameraInfo.WhenPropertyChanged(x => x.IsConnected).Subscribe(x =>
            {
                Icon = cameraIcons.GetCameraIcon(!x.Value ? CameraIconName.Disconnected
                    : cameraInfo.InterfaceName == "GigE" ? CameraIconName.GigE
                    : CameraIconName.Default);
            }).DisposeWith(_disposables);
            this.WhenPropertyChanged(x => x.Name).Subscribe(x => cameraInfo.Name = x.Value).DisposeWith(_disposables);
        }

        public override string RelatedDocumentId => _cameraInfo?.Id.ToString();

        /// <summary>
        /// A name is rejected when another camera already uses it. The base constructor validates
        /// and may read RelatedDocumentId before the camera is set; both then skip the camera.
        /// </summary>
        public override void Validate(string property, string value)
        {
            if (property != nameof(Name) || _cameraInfo == null)
            {
                return;
            }

            if (_cameraInfo.Parent.CameraInfos.Any(c => c.Id != _cameraInfo.Id && c.Name == value))
            {
                ValidationError = Properties.Resources.CameraNameValidationError;
                RaiseValidationEvents();
            }
            else if (HasError)
            {
                ClearError();
            }
        }
    }
}
