/*
 * Sets up the main window from constructor-injected parts: the shared docking view model, the
 * explorer, every menu action and the application UI. It adds the explorer as a tool window and
 * makes the window its own data context. It then builds the main menu from the actions. Closing a
 * document tab removes that document through the document service by its ContentId.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cognex.Desktop.Tools.Docking;
using Cognex.Desktop.Tools.Menu;
using QuickBuild.Services;
using QuickBuild.Workspace;
using QuickBuild.Workspace.Explorer;

namespace QuickBuild
{
    /// <summary>
    /// The main menu, the explorer tool window beside the open documents, and the busy message.
    /// </summary>
    public partial class MainWindow : Window, IDockingViewModelAccess
    {
        public MainWindow(DockingViewModel dockingViewModel, ExplorerViewModel explorer, IEnumerable<IMenuAction> menuActions, IApplicationUI appUI)
        {
            DockingViewModel = dockingViewModel;
            AppUI = appUI;
            dockingViewModel.ToolWindows.Add(explorer);
            InitializeComponent();
            // The window is its own DataContext, so the XAML reaches DockingViewModel and AppUI
            // through these properties.
            DataContext = this;
            BuildMenu(menuActions);
        }

        public DockingViewModel DockingViewModel { get; }
        public IApplicationUI AppUI { get; }

        /// <summary>
        /// A menu per first part of the actions' Path, such as "File" for "File|OpenWorkspace",
        /// with its actions by Order.
        /// </summary>
        private void BuildMenu(IEnumerable<IMenuAction> menuActions)
        {
            // Menus are keyed by the text before the first '|'; a Path without '|' is its own key.
            // File sorts first because false orders before true, and the rest follow by name. For
            // example, the keys View, File and Edit give File, Edit, View.
            var menus = menuActions.GroupBy(a => a.Path.Split('|')[0]).OrderBy(g => g.Key != "File").ThenBy(g => g.Key);
            foreach (var menu in menus)
            {
                // The leading underscore makes the first letter the access key, such as Alt+F for
                // File.
                var menuItem = new MenuItem { Header = "_" + menu.Key };
                foreach (var action in menu.OrderBy(a => a.Order))
                {
                    var actionItem = new MenuItem { DataContext = action };
                    // Bindings on the action as DataContext keep the entry in step with the
                    // changes the action raises, such as a new DisplayName, or IsVisible turning
                    // false, which collapses the entry.
                    actionItem.SetBinding(HeaderedItemsControl.HeaderProperty, nameof(IMenuAction.DisplayName));
                    actionItem.SetBinding(ToolTipProperty, nameof(IMenuAction.ToolTip));
                    actionItem.SetBinding(VisibilityProperty, new Binding(nameof(IMenuAction.IsVisible)) { Converter = (IValueConverter)Resources["BooleanToVisibilityConverter"] });
                    actionItem.SetBinding(MenuItem.CommandProperty, nameof(IMenuAction.Execute));
                    if (action.Image != null)
                    {
                        actionItem.Icon = new Image { Source = action.Image, Width = 16, Height = 16 };
                    }

                    menuItem.Items.Add(actionItem);
                }

                MainMenu.Items.Add(menuItem);
            }
        }

        private void OnCloseDocument(object sender, RoutedEventArgs e)
        {
            // The sender's DataContext is the layout item of the tab being closed. RemoveDocument
            // removes and disposes each document with that ContentId and moves the focus to the
            // last one left if the removed one was active.
            AppUI.Documents.RemoveDocument(((ILayoutItemViewModel)((FrameworkElement)sender).DataContext).ContentId);
        }
    }
}
