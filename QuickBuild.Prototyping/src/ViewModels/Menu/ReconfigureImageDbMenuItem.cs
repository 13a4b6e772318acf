/*
 * Picks a folder, image database or single image dialog from the form of the controller's current
 * path and passes the selection to Reconfigure. The item is shown and enabled only while the
 * controller state is Failed.
 */
using System.IO;
using QuickBuild.Prototyping.Properties;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Services;
using QuickBuild.Workspace.Explorer;
using QuickBuild.Workspace.Explorer.MenuItems;

namespace QuickBuild.Prototyping.ViewModels.Menu
{
    /// <summary>
    /// Points an image database whose source is missing at a new source. The dialog offered
    /// matches the kind of the current path.
    /// </summary>
    public class ReconfigureImageDbMenuItem : LocalizedSingleItemContextMenuItemBase<ImageDbNode>
    {
        private readonly IApplicationUI _appUi;

        public ReconfigureImageDbMenuItem(IApplicationUI appUi) : base(appUi)
        {
            _appUi = appUi;
        }

        protected override void ExecuteDefault(ImageDbNode selected)
        {
            // ok stays false and path stays empty unless one of the dialogs reports success.
            bool ok = false;
            string path = "";

            // The order of checks matters. A trailing backslash is tested first and gets the
            // directory picker. Next, the extension is upper-cased, so "x.idb" and "x.CDB" both
            // get the image database filter. Anything else, including a path with no extension,
            // gets the single image filter.
            if (selected.Controller.Path.EndsWith("\\"))
            {
                (path, ok) = _appUi.Dialogs.SelectDirectory("");
            }
            else if (Path.GetExtension(selected.Controller.Path)?.ToUpper() == ".IDB" ||
                     Path.GetExtension(selected.Controller.Path)?.ToUpper() == ".CDB")
            {
                (path, ok) = _appUi.Dialogs.SelectFileToOpen(
                    ImageFileExtensions.Instance.ImageDbFilter, "", "");
            }
            else
            {
                (path, ok) = _appUi.Dialogs.SelectFileToOpen(ImageFileExtensions.Instance.SingleImageFileFilter, "", "");
            }

            // On cancel the controller keeps its old path and stays Failed.
            if (ok)
            {
                selected.Controller.Reconfigure(path);
            }
        }

        protected override bool IsEnabled(ImageDbNode selected)
        {
            // Shown and enabled only while the database's source is missing.
            return selected.Controller.State == ImageDbState.Failed;
        }

        protected override bool IsVisible(ImageDbNode selected)
        {
            // Visibility repeats the Failed test, so IsVisible returns false for a database in any
            // other state.
            return selected.Controller.State == ImageDbState.Failed;
        }

        protected override void SetLocalizedTexts()
        {
            Text = Resources.ReconfigureMenuItemText;
        }
    }
}
