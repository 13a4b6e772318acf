/*
 * Backs a node in a reactive explorer tree: it keeps a list of child nodes, republishes it on a
 * scheduler as Children, and derives a filtered, sorted FilteredChildren view from it. Adding a
 * child sets the child's Parent, and the child then mirrors its parent's ordering flag and search
 * text. Each node works out its own FilteredState from its Name and from its children's states, so
 * search results bubble up to the root. Renames go through EditingText and Validate before they
 * are committed to Name. A node built with a settings service and key stores its ordering flag as
 * a user setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Cognex.Desktop.Tools.Docking;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Workspace.Explorer
{
    public abstract partial class ExplorerNode : ReactiveUI.ReactiveObject, IExplorerNode
    {
        /// <summary>
        /// Shared by every instance of every subclass; the lock makes each NodeCreationIndex unique
        /// even when nodes are built on several threads.
        /// </summary>
        private static int _nodeCount = 0;
        private static object _locker = new object();
        private const string RootNodeOrderingInfoKey = "RootNodeOrdering";

        /// <summary>
        /// Parsed once when the type loads, and the same instance is shared by all nodes.
        /// </summary>
        public static readonly System.Windows.Media.Geometry ExclamationMarkGeometry =
            System.Windows.Media.Geometry.Parse("M5,0 L7,0 L6.6,9 L5.4,9 Z M6,10.5 A1,1 0 1 1 6,12.5 A1,1 0 1 1 6,10.5 Z");

        /// <summary>
        /// Owns the source list and every subscription made in the constructor, so one Dispose call
        /// releases them all.
        /// </summary>
        protected readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();
        /// <summary>
        /// The view of _sourceNodes that Children exposes; it changes only when the scheduler
        /// delivers the source list's changes.
        /// </summary>
        private readonly ReadOnlyObservableCollection<IExplorerNode> _nodes;
        private readonly ISettingsService _settingsService;
        private readonly string _settingKey;
        /// <summary>
        /// The only mutable store of children. Callers see its changes through Children after the
        /// scheduler has run them.
        /// </summary>
        protected SourceList<IExplorerNode> _sourceNodes;

        /// <summary>
        /// Both subscriptions target the current parent and are replaced each time Parent changes.
        /// </summary>
        private IDisposable _parentOrderingSubscription;
        private IDisposable _parentSearchTextSubscription;
        private IApplicationUI _appUI;
        private ReadOnlyObservableCollection<IExplorerNode> _filteredChildren;
        protected bool _disposed = false;
        /// <summary>
        /// Holds IsExpanded from the moment a search starts, so clearing the search can restore it.
        /// </summary>
        private bool _savedExpanded = true;
        /// <summary>
        /// Lets EvalSearchText tell the empty-to-non-empty and non-empty-to-empty transitions apart
        /// from repeated values.
        /// </summary>
        private bool _prevSearchTextWasEmpty = true;
        /// <summary>
        /// The IsOrderedAscending handler fires at once when it subscribes, before the load runs.
        /// This flag keeps that first call from writing the default false over the stored value.
        /// </summary>
        private bool _wasNodeOrderingSettingLoaded;

        /// <summary>
        /// When no scheduler is passed, all pipelines observe on DispatcherScheduler.Current.
        /// </summary>
        public ExplorerNode(IApplicationUI appUI, ISettingsService settingsService, string settingKey, System.Reactive.Concurrency.IScheduler scheduler = null)
        {
            lock (_locker)
            {
                NodeCreationIndex = _nodeCount++;
            }

            _settingsService = settingsService;
            _settingKey = settingKey;
            _sourceNodes = new SourceList<IExplorerNode>().DisposeWith(_disposables);

            _sourceNodes.Connect()
                .ObserveOn(scheduler ?? DispatcherScheduler.Current)
                .Bind(out _nodes)
                .Subscribe()
                .DisposeWith(_disposables);

            // Built from the bound Children rather than the source list, so it sees a child only
            // after that child reaches Children.
            var childChanges = Children.ToObservableChangeSet();

            // The refreshes re-run the filter and sort when a child's FilteredState or Name
            // changes. Children in the Out state are hidden, while Unset and In children stay
            // visible.
            childChanges.ObserveOn(scheduler ?? DispatcherScheduler.Current)
                .AutoRefresh(x => x.FilteredState)
                .AutoRefresh(x => x.Name)
                .AutoRefresh(@_ => IsOrderedAscending)
                .Filter(x => x.FilteredState != FilteredState.Out)
                .Sort(new NodeNameComparer(this))
                .Bind(out _filteredChildren)
                .Subscribe()
                .DisposeWith(_disposables);

            // if an item's FilteredState changes that could effect outer nodes
            childChanges.WhenAnyPropertyChanged(nameof(IExplorerNode.FilteredState))
                .ObserveOn(scheduler ?? DispatcherScheduler.Current)
                .Subscribe(e => DoFilter())
                .DisposeWith(_disposables);

            _appUI = appUI;

            // The child's Parent setter triggers its OnParentChanged, which subscribes it to this
            // node's ordering and search text.
            this.Children.ActOnEveryObject(node => node.Parent = this, node => node.Parent = null).DisposeWith(_disposables);

            // Adding or removing a child can change the answer, so listeners are told to re-read
            // it.
            this.Children.ActOnEveryObject(e => this.RaisePropertyChanged(nameof(IsChildrenOfAnyLevelActive)), e => this.RaisePropertyChanged(nameof(IsChildrenOfAnyLevelActive)))
                .DisposeWith(_disposables);
            // A child raising IsChildrenOfAnyLevelActive makes this node raise it too, so a change
            // deep in the tree climbs level by level to the root.
            this.Children.ToObservableChangeSet().WhenAnyPropertyChanged(nameof(IsRelatedDocumentActive), nameof(IsChildrenOfAnyLevelActive))
                .ObserveOn(scheduler ?? DispatcherScheduler.Current)
                .Subscribe(e => this.RaisePropertyChanged(nameof(IsChildrenOfAnyLevelActive)))
                .DisposeWith(_disposables);
            // Might be interesting to see how we can do this more efficiently with
            // AppUI.Documents.DocumentOpened and AppUI.Documents.DocumentClosing
            _appUI.Documents.WhenAnyValue(x => x.CurrentDocument, x => x.CurrentDocument.ContentId)
                .Subscribe(x => IsRelatedDocumentActive = (x.Item1 as ILayoutItemViewModel)?.ContentId == RelatedDocumentId)
                .DisposeWith(_disposables);

            // With the second argument true, each handler also runs once here with the current
            // value.
            this.WhenPropertyChanged(x => x.IsEditing, true)
                .Subscribe(x => OnIsEditingChanged(x.Value))
                .DisposeWith(_disposables);
            this.WhenPropertyChanged(x => x.EditingText, true)
                .Subscribe(x => OnEditingTextChanged(x.Value))
                .DisposeWith(_disposables);
            this.WhenPropertyChanged(x => x.Name, true)
                .Subscribe(x => OnNameChanged(x.Value))
                .DisposeWith(_disposables);
            this.WhenPropertyChanged(x => x.Parent, true)
                .Subscribe(x => OnParentChanged(x.Value))
                .DisposeWith(_disposables);
            this.WhenPropertyChanged(x => x.IsOrderedAscending, true)
                .Subscribe(x => SaveNodeOrderingSettingForRootNode())
                .DisposeWith(_disposables);
            // Either a new search or a rename can change whether the name matches.
            this.WhenAnyPropertyChanged(nameof(this.SearchText), nameof(this.Name))
                .Subscribe(x => EvalSearchText())
                .DisposeWith(_disposables);

            // Parent is always null here because it is assigned only after the node is added, so
            // any node that has a settings service and a key loads the value. Once the node is
            // added to a parent, the parent's subscription overwrites it.
            LoadNodeOrderingSettingForRootNode();

            // Removed again in Dispose(bool).
            _appUI.LocalizationService.LocalizationChanged += OnLocalizationChanged;
        }

        [Reactive] public partial string Description { get; protected set; }
        [Reactive] public partial System.Windows.Media.ImageSource Icon { get; protected set; }
        [Reactive] public partial bool IsDraggable { get; protected set; }
        [Reactive] public partial bool IsEditing { get; set; }

        public ReadOnlyObservableCollection<IExplorerNode> Children => _nodes;
        public ReadOnlyObservableCollection<IExplorerNode> FilteredChildren => _filteredChildren;

        /// <summary>
        /// Hooks run in this order: the subclass before-hook, the child's OnAdding, the insert, the
        /// child's OnAdded, then the subclass after-hook. When the scheduler defers delivery, the
        /// child's Parent may still be unset during the later hooks.
        /// </summary>
        public virtual void AddChild(IExplorerNode child)
        {
            OnAddingChild(child);
            (child as INotifyExplorerNode)?.OnAdding();

            _sourceNodes.Add(child);

            (child as INotifyExplorerNode)?.OnAdded();
            OnAddedChild(child);
        }

        /// <summary>
        /// The child's subtree is emptied depth-first before the child itself is removed. The loop
        /// walks a copy so that changes to the child's list don't disturb it.
        /// </summary>
        public virtual void RemoveChild(IExplorerNode child)
        {
            OnRemovingChild(child);
            (child as INotifyExplorerNode)?.OnRemoving();

            foreach (var childNode in child.Children.ToArray())
            {
                child.RemoveChild(childNode);
            }
            _sourceNodes.Remove(child);

            (child as INotifyExplorerNode)?.OnRemoved();
            OnRemovedChild(child);
        }

        [Reactive] public partial System.Windows.Input.ICommand Execute { get; protected set; }
        [Reactive] public partial System.Windows.Input.ICommand Remove { get; protected set; }
        [Reactive] public partial string Name { get; set; }
        [Reactive] public partial string EditingText { get; set; }
        [Reactive] public partial IExplorerNode Parent { get; set; }
        [Reactive] public partial bool IsExpanded { get; set; }
        [Reactive] public partial bool IsSelected { get; set; }
        [Reactive] public partial string SearchText { get; set; }
        [Reactive] public partial FilteredState FilteredState { get; private set; }
        [Reactive] public partial bool NameContainsSearchText { get; private set; }
        [Reactive] public partial bool IsOrderedAscending { get; set; }
        [Reactive] public partial bool IsRelatedDocumentActive { get; set; }
        /// <summary>
        /// Recursive: true when any descendant at any depth has its related document active.
        /// </summary>
        public bool IsChildrenOfAnyLevelActive => this.Children?.Any(x => x.IsRelatedDocumentActive || x.IsChildrenOfAnyLevelActive) == true;

        /// <summary>
        /// No finalizer calls Dispose(false), so here disposing is always true.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Null in this base class. The document subscription compares it with the current
        /// document's ContentId.
        /// </summary>
        public virtual string RelatedDocumentId { get; }

        public int NodeCreationIndex { get; private set; }

        protected virtual void OnAddingChild(IExplorerNode node)
        {
        }

        protected virtual void OnAddedChild(IExplorerNode node)
        {
        }

        protected virtual void OnRemovingChild(IExplorerNode node)
        {
        }

        protected virtual void OnRemovedChild(IExplorerNode node)
        {
        }

        protected virtual void OnLocalizationChanged(object sender, LocalizationChangedEventArgs e)
        {
        }

        /// <summary>
        /// Subclasses set this inside Validate. Setting it raises no notification, so
        /// RaiseValidationEvents has to follow.
        /// </summary>
        public string ValidationError { get; protected set; }
        public bool HasError => this.ValidationError != null;

        protected void RaiseValidationEvents()
        {
            this.RaisePropertyChanged(nameof(ValidationError));
            this.RaisePropertyChanged(nameof(HasError));
        }

        /// <summary>
        /// Called with "Name" on every EditingText change. The base does nothing, so HasError stays
        /// false unless a subclass sets ValidationError.
        /// </summary>
        public virtual void Validate(string property, string value)
        {
        }

        public void ClearError()
        {
            ValidationError = null;
            RaiseValidationEvents();
        }

        /// <summary>
        /// Order matters. The error is cleared first, and EditingText is reset to Name (which runs
        /// Validate again). Then IsEditing false commits EditingText back to Name, which leaves
        /// Name unchanged.
        /// </summary>
        public void RestoreLastValidName()
        {
            ClearError();
            EditingText = Name;
            IsEditing = false;
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. The localization handler is detached
        /// even when disposing is false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                _disposables.Dispose();
            }

            _appUI.LocalizationService.LocalizationChanged -= OnLocalizationChanged;

            _disposed = true;
        }

        private void OnEditingTextChanged(string editingText)
        {
            Validate("Name", editingText);
        }

        private void OnNameChanged(string newName)
        {
            if (EditingText != newName)
            {
                EditingText = newName;
            }
        }

        /// <summary>
        /// When the UI goes IsEditing -> false and we are in an HasError state, we clear the error because we are cancelling.
        /// But if we are not in an HasError state, we should set the Name from the EditingText because the UI has completed
        /// the edit successfully.
        /// </summary>
        /// <param name="isEditing"></param>
        private void OnIsEditingChanged(bool isEditing)
        {
            // For example, with an error present when editing ends, the error is cleared and
            // EditingText goes back to Name. The next check then finds no error and assigns Name
            // its own value, so nothing changes.
            if (HasError && !isEditing)
            {
                ClearError();
                EditingText = Name;
            }

            if (!HasError && !isEditing)
            {
                Name = EditingText;
            }
        }

        /// <summary>
        /// A null parent gives a null bool here, so the first test works as a null-parent check.
        /// The parent's current values are pushed at once when each subscription starts.
        /// </summary>
        private void OnParentChanged(IExplorerNode parent)
        {
            _parentOrderingSubscription?.Dispose();
            _parentOrderingSubscription = parent?.IsOrderedAscending == null ? null
                : parent.WhenPropertyChanged(x => x.IsOrderedAscending, true)
                .Subscribe(x => IsOrderedAscending = x.Value)
                .DisposeWith(_disposables);

            _parentSearchTextSubscription?.Dispose();
            _parentSearchTextSubscription = parent == null ? null
                : parent.WhenPropertyChanged(x => x.SearchText, true)
                .Subscribe(x => SearchText = x.Value)
                .DisposeWith(_disposables);
        }

        /// <summary>
        /// A missing setting, dictionary or key leaves the node in creation order.
        /// </summary>
        private void LoadNodeOrderingSettingForRootNode()
        {
            if (_settingsService != null && _settingKey != null && this.Parent == null)
            {
                _wasNodeOrderingSettingLoaded = true;
                var isOrderedAscending = false;
                // If the setting, its dictionary or the key is missing, isOrderedAscending stays
                // false and the node starts in creation order.
                _settingsService.RestoreUserSetting<RootNodeOrderingInfo>(RootNodeOrderingInfoKey)?.RootNodeOrderings?.TryGetValue(_settingKey, out isOrderedAscending);
                IsOrderedAscending = isOrderedAscending;
            }
        }

        /// <summary>
        /// Reads the stored dictionary and updates only this node's key before writing it back, so
        /// other root nodes' entries are kept.
        /// </summary>
        private void SaveNodeOrderingSettingForRootNode()
        {
            if (_wasNodeOrderingSettingLoaded && _settingsService != null && _settingKey != null && this.Parent == null)
            {
                var info = _settingsService.RestoreUserSetting<RootNodeOrderingInfo>(RootNodeOrderingInfoKey);
                if (info == null)
                {
                    info = new RootNodeOrderingInfo();
                }
                info.RootNodeOrderings[_settingKey] = IsOrderedAscending;
                _settingsService.StoreUserSetting(RootNodeOrderingInfoKey, info);
            }
        }

        /// <summary>
        /// Tracing the search going from empty to "ab": IsExpanded is saved first. A node named
        /// "Tab" matches and becomes In. A node named "Foo" with no visible children becomes Out. A
        /// non-matching node that still has visible children keeps its state, and DoFilter settles
        /// it.
        /// </summary>
        private void EvalSearchText()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                if (!_prevSearchTextWasEmpty)
                {
                    NameContainsSearchText = false;
                    FilteredState = FilteredState.Unset;
                    IsExpanded = _savedExpanded;
                    _prevSearchTextWasEmpty = true;
                }
                return;
            }

            if (_prevSearchTextWasEmpty)
            {
                _savedExpanded = this.IsExpanded;
                _prevSearchTextWasEmpty = false;
            }

            NameContainsSearchText = Name?.Contains(SearchText, StringComparison.CurrentCultureIgnoreCase) == true;
            if (NameContainsSearchText)
            {
                FilteredState = FilteredState.In;
            }
            else if (FilteredChildren == null || FilteredChildren.Count == 0)
            {
                FilteredState = FilteredState.Out;
            }
        }

        /// <summary>
        /// Reacts to a change on a child node's FilteredState
        /// </summary>
        private void DoFilter()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                // When no search is active, all states stay Unset.
                return;
            }
            // A matching node that is already expanded needs no change from its children.
            if (NameContainsSearchText && IsExpanded)
            {
                return;
            }

            bool anyChildHasIn = false;
            // this could be faster if SourceList<> supported GetEnumerator
            foreach (var child in this.Children)
            {
                if (child.FilteredState == FilteredState.In)
                {
                    anyChildHasIn = true;
                    break;
                }
            }

            // A matching descendant makes this node In as well and expands it, so the match is
            // shown.
            if (anyChildHasIn)
            {
                FilteredState = FilteredState.In;
                IsExpanded = true;
            }
            else if (!NameContainsSearchText)
            {
                FilteredState = FilteredState.Out;
            }
        }

        /// <summary>
        /// Sorts null entries first. When the node is not sorted by name, children stay in the
        /// order they were created.
        /// </summary>
        private class NodeNameComparer : IComparer<IExplorerNode>
        {
            private IExplorerNode _node;

            public NodeNameComparer(IExplorerNode node)
            {
                this._node = node;
            }

            public int Compare(IExplorerNode x, IExplorerNode y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }

                var compareTo = 0;

                // Reads the owning node's flag, which each node copies from its parent, so
                // siblings are sorted the same way.
                if (_node.IsOrderedAscending)
                {
                    // Case-insensitive comparison in the current culture, for example "apple"
                    // before "Banana".
                    compareTo = string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                }
                else
                {
                    // When sorting is not by name, nodes compare by creation index. Indexes are
                    // unique, so equal comes up only for a node compared with itself.
                    compareTo = x.NodeCreationIndex.CompareTo(y.NodeCreationIndex);
                }

                return compareTo;
            }
        }
    }
}
