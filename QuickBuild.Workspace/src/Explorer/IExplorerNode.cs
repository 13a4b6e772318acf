using QuickBuild.Services;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace QuickBuild.Workspace.Explorer
{
    public interface IExplorerNode : IReactiveNotifyPropertyChanged<IReactiveObject>, IHandleObservableErrors, IReactiveObject
    {
        /// <summary>
        /// Gets the child nodes
        /// </summary>
        ReadOnlyObservableCollection<IExplorerNode> Children { get; }
        /// <summary>
        /// The children the view shows: those the search keeps, in the node's order.
        /// </summary>
        ReadOnlyObservableCollection<IExplorerNode> FilteredChildren { get; }

        /// <summary>
        /// Gets the associated command for a node
        /// </summary>
        ICommand Execute { get; }

        ICommand Remove { get; }

        /// <summary>
        /// Gets or sets a value indicating whether expanded
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether node is selected
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Setting this re-filters the node; ExplorerViewModel pushes it into each root node.
        /// </summary>
        string SearchText { get; set; }
        FilteredState FilteredState { get; }
        bool NameContainsSearchText { get; }
        bool IsOrderedAscending { get; set; }
        int NodeCreationIndex { get; }
        string Name { get; }
        IExplorerNode Parent { get; set; }
        bool IsRelatedDocumentActive { get; set; }
        bool IsChildrenOfAnyLevelActive { get; }

        /// <summary>
        /// Add node to the collection of child nodes
        /// </summary>
        void AddChild(IExplorerNode child);

        /// <summary>
        /// Remove node from the collection of child nodes
        /// </summary>
         void RemoveChild(IExplorerNode child);
    }
}
