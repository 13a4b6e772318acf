/*
 * Adds two context menu items for tool block nodes in the workspace explorer. One saves the
 * selected tool block to a .vpp file, and the other loads a .vpp file as a child of the selected
 * block. Each asks for a path through the dialog service and acts only when the dialog reports
 * success. Both items are always visible and enabled, and both set Order to 2.
 */
using QuickBuild.Prototyping.Services;
using QuickBuild.Services;
using QuickBuild.Services.Dialog;
using QuickBuild.Services.Utils;
using QuickBuild.Workspace.Explorer;
using QuickBuild.Workspace.Explorer.MenuItems;
using System.Composition;
using DynamicData;
using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Prototyping.Properties;

namespace QuickBuild.Prototyping.ViewModels.Menu
{
    public class ExportToolBlockNodeBaseMenuItem : LocalizedSingleItemContextMenuItemBase<ToolBlockNodeBase>
    {
        private readonly IDialogService _dialogService;

        public ExportToolBlockNodeBaseMenuItem(IDialogService dialogService, IApplicationUI appUI) : base(appUI)
        {
            _dialogService = dialogService;
            Icon = ImageLoader.LoadImage("Export_24x.png");

            Order = 2;
        }

        protected override void ExecuteDefault(ToolBlockNodeBase selected)
        {
            // The dialog returns the chosen path with a success flag. Arguments other than the
            // filter and the title are passed as empty or false.
            var (fileName, ok) =
                _dialogService.SelectFileToSave(
                    "ToolBlock Binary (.vpp) | *.vpp", "", false, false, Resources.Export);
            // A cancelled dialog leaves ok false, so nothing is exported and the block is
            // unchanged.
            if (ok) selected.Export(fileName);
        }


        protected override bool IsEnabled(ToolBlockNodeBase selected)
        {
            return true;
        }

        protected override bool IsVisible(ToolBlockNodeBase selected)
        {
            return true;
        }

        protected override void SetLocalizedTexts()
        {
            // The export item's text comes from the resource for saving a tool chain, not from the
            // Export resource used as the dialog title.
            Text = Resources.SaveToolChainMenuItemText;
        }
    }

    public class ImportAsChildToolBlockBaseMenuItem : LocalizedSingleItemContextMenuItemBase<ToolBlockNodeBase>
    {
        private readonly IDialogService _dialogService;

        public ImportAsChildToolBlockBaseMenuItem(IDialogService dialogService, IApplicationUI appUI) : base(appUI)
        {
            _dialogService = dialogService;
            Icon = ImageLoader.LoadImage("Import_24x.png");

            Order = 2;
        }

        protected override void ExecuteDefault(ToolBlockNodeBase selected)
        {
            var (fileName, ok) =
                _dialogService.SelectFileToOpen("ToolBlock Binary (.vpp) | *.vpp", "", Resources.Import);
            // The chosen file is handed to ImportAsChild only on success; cancelling leaves the
            // selected block unchanged.
            if (ok) selected.ImportAsChild(fileName);
        }


        protected override bool IsEnabled(ToolBlockNodeBase selected)
        {
            return true;
        }

        protected override bool IsVisible(ToolBlockNodeBase selected)
        {
            return true;
        }

        protected override void SetLocalizedTexts()
        {
            Text = Resources.ImportAsChild;
        }
    }
}
