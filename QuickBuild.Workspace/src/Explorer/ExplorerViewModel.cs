/*
 * View model of the workspace explorer pane, which can float but can't be closed or hidden. It
 * holds the injected root nodes in ascending Order and passes the search text to each root. It
 * refreshes its title when the language changes, and Dispose detaches that handler.
 */
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using Cognex.Desktop.Tools.Docking;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Workspace.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace QuickBuild.Workspace.Explorer
{
    public class ExplorerViewModel : ToolWindowViewModel, IDisposable
    {
        private IApplicationUI _appUI;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ObservableCollectionExtended<IRootExplorerNode> Root { get; } = new ObservableCollectionExtended<IRootExplorerNode>();

        public ExplorerViewModel(IEnumerable<IRootExplorerNode> explorerNodes, IApplicationUI appUI)
        {
            _appUI = appUI;
            Title = Resources.WorkspaceExplorerTitle;
            ContentId = "Explorer";
            CanClose = false;
            CanHide = false;
            CanFloat = true;

            // Roots are added once. Roots with equal Order keep their injected sequence, because
            // OrderBy is a stable sort.
            Root.AddRange(explorerNodes.OrderBy(x => x.Order));

            _appUI.LocalizationService.LocalizationChanged += LocalizationServiceOnLocalizationChanged;
        }

        private void LocalizationServiceOnLocalizationChanged(object sender, LocalizationChangedEventArgs e)
        {
            Title = Resources.WorkspaceExplorerTitle;
        }

        /// <summary>
        /// Starts empty rather than null, so the getter returns a string before the first set.
        /// </summary>
        private string _searchText = "";

        public string SearchText
        {
            get => _searchText;
            // The setter raises no change notification of its own. It stores the text and copies
            // it to every root node.
            set
            {
                _searchText = value;
                foreach (var node in Root)
                {
                    node.SearchText = _searchText;
                }
            }
        }


        public void Dispose()
        {
            _disposables.Dispose();
            // Detaches the handler the constructor attached to the shared localization service.
            _appUI.LocalizationService.LocalizationChanged -= LocalizationServiceOnLocalizationChanged;
        }
    }
}
