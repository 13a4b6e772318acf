/*
 * Acts as the explorer root for tool chains and mirrors the tool chain service's collection as
 * child nodes. Each chain becomes a ToolBlockNode with two commands: one opens the chain as a
 * document, and the other removes it after confirmation. Collection changes are applied on the
 * given scheduler, or on the current dispatcher when none is given. On removal, the chain's
 * document is closed first, and the node is disposed after the base has removed it.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
 using System.Composition;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Prototyping.Properties;
using QuickBuild.Prototyping.Services;
 using QuickBuild.Prototyping.ViewModels.Menu;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using QuickBuild.Services.Dialog;
using QuickBuild.Workspace.Explorer;
using QuickBuild.Workspace.Explorer.MenuItems;
using ReactiveUI;
using Splat;

namespace QuickBuild.Prototyping.ViewModels
{
    public class ToolChainRootNode : ExplorerNode, IRootExplorerNode, IEnableLogger
    {
        private readonly IToolChainService _toolChainService;
        private readonly IImageSourceProvider _imageSourceProvider;
        private readonly IImageDbService _imageDbService;
        private readonly IApplicationUI _appUI;
        private readonly IScheduler _scheduler;
        private const string _settingKey = "Vision";

        /// <summary>
        /// The scheduler import may be absent and left null. It is then passed as null to the base
        /// and to each child, while list updates fall back to DispatcherScheduler.Current.
        /// </summary>
        public ToolChainRootNode(
            IToolChainService toolChainService,
            IImageSourceProvider imageSourceProvider,
            IImageDbService imageDbService,
            IApplicationUI appUI,
            ISettingsService settingsService,
            [Import(AllowDefault = true)]IScheduler scheduler = null)
            : base(appUI, settingsService, _settingKey, scheduler)
        {
            _toolChainService = toolChainService;
            _imageSourceProvider = imageSourceProvider;
            _imageDbService = imageDbService;
            _appUI = appUI;
            _scheduler = scheduler;

            Name = Resources.ToolChainsTitle;

            // Transform calls CreateToolBlockNode once for each chain added to ToolChains.
            var toolBlocksObservable = _toolChainService.ToolChains.ToObservableChangeSet().Transform(x => CreateToolBlockNode(x));
            // AddChild and RemoveChild run on the chosen scheduler whichever thread changed
            // ToolChains. With the fallback, this is the dispatcher of the thread that built this
            // node.
            toolBlocksObservable.ObserveOn(scheduler ?? DispatcherScheduler.Current).ActOnEveryObject(AddChild, RemoveChild);

            Add = ToolChainCommands.CreateAddToolBlockCommand(toolChainService, imageSourceProvider, imageDbService, appUI);
            Open = ToolChainCommands.CreateOpenToolBlockCommand(toolChainService, imageSourceProvider, imageDbService, appUI);
        }

        public ICommand Add { get; }

        public ICommand Open { get; }

        public int Order
        {
            get { return 3; }
        }

        private IExplorerNode CreateToolBlockNode(IToolChainController tc)
        {
            // Every newly added chain expands the root, so its new child shows.
            IsExpanded = true;

            return new ToolBlockNode(
                tc,
                ReactiveCommand.Create<object>(
                    obj =>
                    {
                        // Opening builds a document view model from this chain and the services
                        // this node holds.
                        _appUI.Documents.AddDocument(
                            new ToolBlockDocumentViewModel(tc, _imageSourceProvider, _imageDbService, _appUI, _scheduler));
                    }),
                ReactiveCommand.Create<object>(
                    obj =>
                    {
                        MessageBoxResult result =
                            _appUI.Dialogs.ShowMessageBox(Resources.RemoveToolBlockMessage, Resources.RemoveToolBlockCaption, MessageBoxButton.YesNo);

                        // Both Yes and OK count as confirmation; any other result leaves the chain
                        // in place.
                        if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK)
                        {
                            // Removing the chain from the service flows back through the change
                            // set, which then calls RemoveChild for this node.
                            _toolChainService.Remove(tc.Id);
                        }
                    }),
                _appUI,
                _scheduler);
        }

        /// <summary>
        /// The chain's open document is closed before the base removes the node. The cast expects
        /// every child to be a ToolBlockNode, as CreateToolBlockNode makes.
        /// </summary>
        protected override void OnRemovingChild(IExplorerNode node)
        {
            _appUI.Documents.RemoveDocument(((ToolBlockNode)node).RelatedDocumentId);
            base.OnRemovingChild(node);
        }

        protected override void OnRemovedChild(IExplorerNode node)
        {
            // Disposal follows the base removal, so the node is already detached when it is torn
            // down.
            base.OnRemovedChild(node);
            ((ToolBlockNode)node).Dispose();
        }

        protected override void OnLocalizationChanged(object sender, LocalizationChangedEventArgs e)
        {
            // Name is re-read from resources so that it follows the language change.
            Name = Resources.ToolChainsTitle;
        }
    }
}
