// Stand-in for an outside desktop-shell library that no registry serves: the context menu built from registered items.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Cognex.Desktop.Tools.Context.MenuItems;

namespace Cognex.Desktop.Tools.Context
{
    public static class GlobalContextMenu
    {
        private static readonly List<IContextMenuItem> Items = new List<IContextMenuItem>();

        public static void Register(IContextMenuItem item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// A menu of the registered items that accept the selection, by Order; null when none does.
        /// </summary>
        public static ContextMenu CreateMenu(object[] selected)
        {
            var menuItems = Items.OrderBy(i => i.Order).Select(i => i.CreateMenuItem(selected)).Where(m => m != null).ToList();
            if (menuItems.Count == 0)
            {
                return null;
            }

            var menu = new ContextMenu();
            menuItems.ForEach(m => menu.Items.Add(m));
            return menu;
        }
    }
}

namespace Cognex.Desktop.Tools.Context.MenuItems
{
    public interface IContextMenuItem
    {
        double Order { get; }

        /// <summary>
        /// The menu entry for the selection, or null when the item does not accept it or hides.
        /// </summary>
        MenuItem CreateMenuItem(object[] selected);
    }

    public abstract class ContextMenuItemBase<T> : IContextMenuItem
    {
        public string Text { get; protected set; }
        public ImageSource Icon { get; protected set; }
        public double Order { get; protected set; }

        public MenuItem CreateMenuItem(object[] selected)
        {
            if (!Accepts(selected))
            {
                return null;
            }

            var items = selected.Cast<T>().ToArray();
            if (!items.All(IsVisible))
            {
                return null;
            }

            var menuItem = new MenuItem
            {
                Header = Text,
                Icon = Icon == null ? null : new Image { Source = Icon, Width = 16, Height = 16 },
                IsEnabled = items.All(IsEnabled)
            };
            menuItem.Click += (sender, e) =>
            {
                foreach (var item in items)
                {
                    ExecuteDefault(item);
                }
            };
            return menuItem;
        }

        protected abstract bool Accepts(object[] selected);
        protected abstract void ExecuteDefault(T selected);
        protected abstract bool IsEnabled(T selected);
        protected abstract bool IsVisible(T selected);
    }

    /// <summary>
    /// Accepts a selection of one or more items, all of type T, and acts on each.
    /// </summary>
    public abstract class MultiContextMenuItemBase<T> : ContextMenuItemBase<T>
    {
        protected override bool Accepts(object[] selected) => selected.Length > 0 && selected.All(s => s is T);
    }

    /// <summary>
    /// Accepts only a single selected item of type T.
    /// </summary>
    public abstract class SingleItemContextMenuItemBase<T> : ContextMenuItemBase<T>
    {
        protected override bool Accepts(object[] selected) => selected.Length == 1 && selected[0] is T;
    }
}
