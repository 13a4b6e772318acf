/*
 * Shows one image database as a renameable explorer tree node. It takes its name, description and
 * icon from the controller, writes renames back to the controller, and refreshes description and
 * icon whenever the controller raises Changed. Validate rejects a name already used by another
 * database under the same parent.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using DynamicData.Binding;
using QuickBuild.Services;
using QuickBuild.Services.Dialog;
using QuickBuild.Workspace.Explorer;

namespace QuickBuild.Prototyping.ViewModels
{
    public class ImageDbNode : ExplorerNode, IRenameExplorerNode
    {
        private readonly Controller.ImageDb.IImageDbController _imageDb;

        public ImageDbNode(Controller.ImageDb.IImageDbController imageDb, IApplicationUI appUI,
            System.Windows.Input.ICommand defaultCommand, System.Windows.Input.ICommand removeCommand,
            IScheduler scheduler = null) :
            base(appUI,null,null, scheduler)
        {
            _imageDb = imageDb;
            Controller = imageDb;
            Name = imageDb.Name;

            Execute = defaultCommand;
            Remove = removeCommand;
            
            Controller = imageDb;
            Icon = ImageDbDocumentViewModel.UpdateIcon(Controller.State);
            
            UpdateDescription();

            IsExpanded = true;

            // Every change to Name, including edits through the rename interface, is written to
            // the controller's Name.
            this.WhenPropertyChanged(x => x.Name).Subscribe((x => { imageDb.Name = x.Value; }));
            _imageDb.Changed += ImageDbChanged;

        }

        private void ImageDbChanged(object sender, EventArgs e)
        {
            UpdateDescription();
            Icon = ImageDbDocumentViewModel.UpdateIcon(Controller.State);
        }

        private void UpdateDescription()
        {
            // A failed database shows its path inside the missing-source message; any other state
            // shows the bare path.
            Description = (Controller.State == Services.ImageDb.ImageDbState.Failed) ?  string.Format(Properties.Resources.MissingImageSourceDescription,_imageDb.Path) : _imageDb.Path;
        }


        /// <summary>
        /// Matches the ContentId of the ImageDbDocumentViewModel opened for the same controller,
        /// since both use the controller Id.
        /// </summary>
        public override string RelatedDocumentId => Controller?.Id.ToString();

        public Controller.ImageDb.IImageDbController Controller { get; }
        
        public override void Validate(string property, string value)
        {
            if (property != nameof(Name) || _imageDb == null)
                return;

            // Other databases are found by excluding this Id, so keeping the current name is not
            // flagged; an existing error is cleared only when the name becomes unique.
            if (_imageDb.Parent.Databases.Where(x => x.Id != _imageDb.Id)
                .Select(x => x.Name).Contains(value))
            {
                ValidationError = Properties.Resources.ImageDatabaseNameValidationError;
                RaiseValidationEvents();
            }
            else if (HasError)
            {
                ClearError();
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            // Detaches from the controller so it no longer calls back into a disposed node.
            _imageDb.Changed -= ImageDbChanged;
            base.Dispose(disposing);
        }
        
        string IRenameExplorerNode.Name
        {
            set => Name = value;
        }

        bool IRenameExplorerNode.IsEditing
        {
            get => IsEditing;
            set => IsEditing = value;
        }
    }
}
