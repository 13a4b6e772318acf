// Stand-in for an outside WPF control library that no registry serves: a list box that shows a tree.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PropertyTools.Wpf
{
    /// <summary>
    /// A list box over hierarchical items: ItemsSource holds the roots, the ItemsSource binding of
    /// the HierarchicalDataTemplate gives each item's children, and the IsExpanded setter of the
    /// ItemContainerStyle tells which items show their children. The visible items are listed in
    /// tree order, indented by their depth.
    /// </summary>
    public class TreeListBox : ListBox
    {
        private readonly ObservableCollection<object> _visibleItems = new ObservableCollection<object>();
        private readonly Dictionary<object, int> _levels = new Dictionary<object, int>();
        private readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();
        private IEnumerable _roots;
        private bool _refreshPending;

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (ReferenceEquals(newValue, _visibleItems))
            {
                base.OnItemsSourceChanged(oldValue, newValue);
                return;
            }

            _roots = newValue;
            Refresh();
            SetCurrentValue(ItemsSourceProperty, _visibleItems);
        }

        protected override DependencyObject GetContainerForItemOverride() => new TreeListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeListBoxItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = (TreeListBoxItem)element;
            container.Level = _levels.TryGetValue(item, out var level) ? level : 0;
            container.HasItems = Children(item).Cast<object>().Any();
        }

        internal void ScheduleRefresh()
        {
            if (_refreshPending)
            {
                return;
            }

            _refreshPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, () =>
            {
                _refreshPending = false;
                Refresh();
            });
        }

        private void Refresh()
        {
            _watched.ForEach(c => c.CollectionChanged -= OnChildrenChanged);
            _watched.Clear();
            _levels.Clear();

            var items = new List<object>();
            Collect(_roots, 0, items);

            // Items that stay keep their place in the list and so their containers and selection.
            for (var i = 0; i < items.Count; i++)
            {
                var index = _visibleItems.IndexOf(items[i]);
                if (index < 0)
                {
                    _visibleItems.Insert(i, items[i]);
                }
                else if (index != i)
                {
                    _visibleItems.Move(index, i);
                }
            }

            while (_visibleItems.Count > items.Count)
            {
                _visibleItems.RemoveAt(_visibleItems.Count - 1);
            }

            foreach (var item in items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is TreeListBoxItem container)
                {
                    container.Level = _levels[item];
                    container.HasItems = Children(item).Cast<object>().Any();
                }
            }
        }

        private void Collect(IEnumerable source, int level, List<object> items)
        {
            if (source == null)
            {
                return;
            }

            if (source is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += OnChildrenChanged;
                _watched.Add(observable);
            }

            foreach (var item in source)
            {
                items.Add(item);
                _levels[item] = level;
                if (IsExpanded(item))
                {
                    Collect(Children(item), level + 1, items);
                }
                else if (Children(item) is INotifyCollectionChanged children)
                {
                    children.CollectionChanged += OnChildrenChanged;
                    _watched.Add(children);
                }
            }
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e) => ScheduleRefresh();

        private IEnumerable Children(object item) =>
            (ItemTemplate as HierarchicalDataTemplate)?.ItemsSource is BindingBase binding
                ? Evaluate(binding, item) as IEnumerable ?? Enumerable.Empty<object>()
                : Enumerable.Empty<object>();

        private bool IsExpanded(object item)
        {
            if (ItemContainerGenerator.ContainerFromItem(item) is TreeListBoxItem container)
            {
                return container.IsExpanded;
            }

            var setter = ItemContainerStyle?.Setters.OfType<Setter>().FirstOrDefault(s => s.Property == TreeListBoxItem.IsExpandedProperty);
            return (setter?.Value is BindingBase binding ? Evaluate(binding, item) : setter?.Value) as bool? ?? false;
        }

        private static object Evaluate(BindingBase binding, object item)
        {
            var probe = new FrameworkElement { DataContext = item };
            BindingOperations.SetBinding(probe, TagProperty, binding);
            return probe.Tag;
        }
    }

    public class TreeListBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            nameof(IsExpanded), typeof(bool), typeof(TreeListBoxItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => (ItemsControl.ItemsControlFromItemContainer(d) as TreeListBox)?.ScheduleRefresh()));

        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register(
            nameof(Level), typeof(int), typeof(TreeListBoxItem),
            new PropertyMetadata(0, (d, e) => ((TreeListBoxItem)d).Padding = new Thickness((int)e.NewValue * 16, 1, 2, 1)));

        public static readonly DependencyProperty HasItemsProperty = DependencyProperty.Register(
            nameof(HasItems), typeof(bool), typeof(TreeListBoxItem), new PropertyMetadata(false));

        static TreeListBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListBoxItem), new FrameworkPropertyMetadata(typeof(TreeListBoxItem)));
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public int Level
        {
            get => (int)GetValue(LevelProperty);
            set => SetValue(LevelProperty, value);
        }

        public bool HasItems
        {
            get => (bool)GetValue(HasItemsProperty);
            set => SetValue(HasItemsProperty, value);
        }
    }
}
