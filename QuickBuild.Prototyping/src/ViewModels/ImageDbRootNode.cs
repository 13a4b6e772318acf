/*
 * Serves as the explorer root that lists image databases, with an Add command that opens one. It
 * mirrors the service's Databases collection: each controller added there becomes an ImageDbNode
 * child, and each one removed is removed as a child, which disposes the node and closes its
 * document.
 */
using System.Composition;
using System.Reactive.Concurrency;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.ViewModels.Commands;
using QuickBuild.Services;
using QuickBuild.Services.Dialog;
using QuickBuild.Services.Implementation;
using QuickBuild.Workspace.Explorer;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    public class ImageDbRootNode : ExplorerNode, IRootExplorerNode
    {
        private readonly IApplicationUI _appUI;
        private const string _settingKey = "ImageDB";
        private readonly IImageDbService _imageDbService;

        public ImageDbRootNode(IImageDbService dbService, IApplicationUI appUI, ISettingsService settingsService, [Import(AllowDefault=true)] IScheduler scheduler = null) :
            base(appUI, settingsService,_settingKey, scheduler)
        {
            _appUI = appUI;
            Name = Properties.Resources.Image_Databases;
            Description = Properties.Resources.OpenImageDatabaseDescription;
            _imageDbService = dbService;

            // Transform builds one ImageDbNode per controller, and ActOnEveryObject calls AddChild
            // when a controller arrives and RemoveChild when it leaves.
            dbService.Databases.ToObservableChangeSet().Transform(x => CreateDBNode(x,scheduler)).ActOnEveryObject(AddChild, RemoveChild);

            Add = ImageDbCommands.GetOpenImageDatabaseCommand(dbService, appUI);
        }
        
        public System.Windows.Input.ICommand Add { get; }
        public int Order => 2;
        
        /// <summary>
        /// Creating a child also expands the root. The node's default command opens a new document
        /// each time it runs, and its remove command passes the controller's path to the service.
        /// </summary>
        ImageDbNode CreateDBNode(IImageDbController dbController, IScheduler scheduler)
        {
            IsExpanded = true;
            return new ImageDbNode(dbController, _appUI,
                ReactiveUI.ReactiveCommand.Create<object>(obj =>
                {
                    _appUI.Documents.AddDocument(new ImageDbDocumentViewModel(dbController));
                }),
                ReactiveUI.ReactiveCommand.Create(() =>  { _imageDbService.RemoveDatabase(dbController.Path); }),
                scheduler
            );
        }

        protected override void OnRemovingChild(IExplorerNode node)
        {
            (node as ImageDbNode)?.Dispose();
            base.OnRemovingChild(node);
            // The document id is the controller Id as text, the same value the document uses as
            // its ContentId.
            _appUI.Documents.RemoveDocument(((ImageDbNode)node).Controller.Id.ToString());
        }

        protected override void OnLocalizationChanged(object sender, LocalizationChangedEventArgs e)
        {
            // Name and description are read again from resources so they follow the new language.
            Name = Properties.Resources.Image_Databases;
            Description = Properties.Resources.OpenImageDatabaseDescription;
        }
        
    }
}
