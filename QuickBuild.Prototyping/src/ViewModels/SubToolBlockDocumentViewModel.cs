/*
 * Presents one tool block as a floating document labelled by its path through enclosing tool
 * blocks. It offers commands to rerun the block, edit its script, open its object editor or
 * request its replacement. The constructor mirrors the controller's continuous-run state into
 * IsRunningContinuously and hooks the block's rename event and its root block's Changed event.
 * UpdateToolBlock swaps in another block and hooks those events again, while Dispose releases the
 * subscriptions and raises Disposing. The parent-walking helpers treat a ToolTrackingCollection as
 * a pass-through between nested tool blocks.
 */
using System; 
using System.Linq; 
using System.Reactive; 
using System.Reactive.Concurrency; 
using System.Reactive.Disposables; 
using System.Reactive.Linq; 
using System.Threading.Tasks; 
using Cognex.Desktop.Tools.Docking; 
using Cognex.Vision; 
using Cognex.Vision.Framework; 
using Cognex.VisionPro.Implementation.Internal; 
using Cognex.VisionPro.ToolBlock.Implementation.Internal; 
using QuickBuild.Prototyping.Controller.ToolChain; 
using QuickBuild.Prototyping.Properties; 
using QuickBuild.Services; 
using QuickBuild.Services.Utils; 
using ReactiveUI; 
using ReactiveUI.SourceGenerators; 
namespace QuickBuild.Prototyping.ViewModels {
    public partial class SubToolBlockDocumentViewModel : DocumentViewModel, ISubToolBlockDocumentViewModel {
        public ToolBlock ToolBlock { get; private set; }
        [Reactive]
        public partial bool IsRunningContinuously { get; set; }
        public ReactiveCommand<Unit, Unit> Rerun { get; }
        public ReactiveCommand<Unit, Unit> ShowScriptEditor { get; set; }
        public ReactiveCommand<Unit, Unit> ShowObjectEditor { get; set; }
        public ReactiveCommand<Unit, Unit> ReplaceToolBlock { get; }
        public event ReplaceToolBlockDelegate ReplaceToolBlockEvent;
        readonly CompositeDisposable _disposables = new CompositeDisposable();
        readonly IApplicationUI _applicationUI;
        readonly IScheduler _scheduler;
        readonly IToolChainController _toolChainController;
        /// <summary>
        /// _toolBlock and the public ToolBlock always hold the same block, because the constructor
        /// and UpdateToolBlock set both.
        /// </summary>
        ToolBlock _toolBlock;
        /// <summary>
        /// Remembered so that UnsubscribeEvents detaches from the same root it attached to, even if
        /// the tree has changed since.
        /// </summary>
        ToolBlock _rootToolBlock;
        public SubToolBlockDocumentViewModel(IApplicationUI appUI, ToolBlock toolBlock, IToolChainController toolChainController, IScheduler scheduler = null) : base(null) {
            _applicationUI = appUI;
            _scheduler = scheduler;
            _toolBlock = toolBlock;
            _toolChainController = toolChainController;
            // Seeded from the controller's current state, then kept in step by the two event
            // subscriptions below.
            IsRunningContinuously = _toolChainController.IsRunningContinuously;
            Observable.FromEventPattern(h => _toolChainController.ContinuousStarting += h, h => _toolChainController.ContinuousStarting -= h)
            .Subscribe(_ => IsRunningContinuously = true).DisposeWith(_disposables);
            Observable.FromEventPattern(h => _toolChainController.ContinuousStopped += h, h => _toolChainController.ContinuousStopped -= h)
            .Subscribe(_ => IsRunningContinuously = false).DisposeWith(_disposables);
            Title = _toolBlock.Name;
            IconSource = ImageLoader.LoadImage("CogToolBlock.ico");
            ContentId = ToolBlockNodeBase.GetToolBlockId(_toolBlock);
            ToolBlock = _toolBlock;
            ToolTip = GetToolTip(_toolBlock);
            CanFloat = true;
            SubscribeEvents();
            Rerun = ReactiveCommand.CreateFromTask(async _ => {
                // Task.Run moves the tool block run off the calling thread. Errors surface through
                // ThrownExceptions below as a message box.
                await Task.Run(() => ToolBlock.Run());
            });
            Rerun.ThrownExceptions.Subscribe(exception => {
                _applicationUI.Dialogs.ShowMessageBox(string.Format(Resources.ToolBlockDocumentRunError, exception.Message), Resources.ToolBlockDocumentErrorCaption);
            });
            ShowScriptEditor = ReactiveCommand.Create(() => {
                // A script is created first when none exists, so there is always one to edit.
                if(!ToolBlock.HasScript()) {
                    ToolBlock.CreateNewScript();
                }
                ToolBlock.EditExistingScript();
            });
            ShowScriptEditor.ThrownExceptions.Subscribe(exception => {
                _applicationUI.Dialogs.ShowMessageBox(string.Format(Resources.ToolBlockDocumentRunError, exception.Message), Resources.ToolBlockDocumentErrorCaption);
            });
            ShowObjectEditor = ReactiveCommand.Create(() => _applicationUI.ShowObjectEditor(ToolBlock));
            ShowObjectEditor.ThrownExceptions.Subscribe(exception => {
                _applicationUI.Dialogs.ShowMessageBox(string.Format(Resources.ToolBlockDocumentRunError, exception.Message), Resources.ToolBlockDocumentErrorCaption);
            });
            ReplaceToolBlock = ReactiveCommand.Create(() => {
                // Only raises the event; if no handler is attached, nothing happens.
                ReplaceToolBlockEvent?.Invoke();
            });
            ReplaceToolBlock.ThrownExceptions.Subscribe(exception => {
                _applicationUI.Dialogs.ShowMessageBox(string.Format(Resources.ToolBlockDocumentRunError, exception.Message), Resources.ToolBlockDocumentErrorCaption);
            });
        }
        /// <summary>
        /// Walks up from the block through ToolBlock parents, skipping ToolTrackingCollection
        /// levels, to the outermost tool block. It then reports whether any tool chain's tool block
        /// has that name. Example: C sits in a collection of B, and B in a collection of A, whose
        /// parent is neither kind; lastNotNull ends as A, and A.Name is compared.
        /// </summary>
        public bool IsInToolChain() {
            var currentParent = _toolBlock?.Parent;
            var lastNotNull = _toolBlock;
            while(currentParent != null && (currentParent is ToolBlock || currentParent is ToolTrackingCollection)) {
                if(currentParent is ToolTrackingCollection tracking) {
                    currentParent = tracking.Parent;
                }
                else {
                    lastNotNull = (ToolBlock)currentParent;
                    currentParent = ((ToolBlock)currentParent).Parent;
                }
            }
            return _toolChainController.Parent.ToolChains.Any(tc => tc.ToolChain.ToolBlock.Name == lastNotNull?.Name);
        }
        void RootToolBlockChanged(object sender, ChangedEventArgs e) {
            // If the root no longer leads to a named tool chain, ContentId and the tooltip stay as
            // they are.
            if(!IsInToolChain()) {
                return;
            }
            ContentId = ToolBlockNodeBase.GetToolBlockId(_toolBlock);
            ToolTip = GetToolTip(_toolBlock);
        }
        /// <summary>
        /// Uses the same walk as IsInToolChain but starts from the parent, so a block with no
        /// ToolBlock ancestor yields null rather than itself.
        /// </summary>
        public static ToolBlock GetRootToolBlock(ToolBlock toolBlock) {
            var parentTool = toolBlock?.Parent;
            ToolBlock rootToolBlock = null;
            while(parentTool != null && (parentTool is ToolBlock || parentTool is ToolTrackingCollection)) {
                if(parentTool is ToolTrackingCollection trackingCollection) {
                    parentTool = trackingCollection.Parent;
                }
                else {
                    rootToolBlock = (ToolBlock)parentTool;
                    parentTool = ((ToolBlock)parentTool).Parent;
                }
            }
            return rootToolBlock;
        }
        /// <summary>
        /// Puts each ancestor tool block's name and a slash in front of the path. Example: C under
        /// B under A, with collections in between, gives A/B/C; a block with no tool block ancestor
        /// gives just its own name.
        /// </summary>
        public static string GetToolTip(ToolBlock toolBlock) {
            var parentTool = toolBlock?.Parent;
            var toolTip = toolBlock.Name;
            while(parentTool != null && (parentTool is ToolBlock || parentTool is ToolTrackingCollection)) {
                if(parentTool is ToolTrackingCollection trackingCollection) {
                    parentTool = trackingCollection.Parent;
                }
                else {
                    toolTip = ((ToolBlock)parentTool).Name + "/" + toolTip;
                    parentTool = ((ToolBlock)parentTool).Parent;
                }
            }
            return toolTip;
        }
        void ToolBlockOnNameChanging(object sender, CancelChangingStringEventArgs e) {
            // Takes the title from the event's NewValue instead of reading the block's Name.
            Title = e.NewValue;
        }
        public override void Dispose() {
            _disposables.Dispose();
            Disposing?.Invoke(this, EventArgs.Empty);
            base.Dispose();
            UnsubscribeEvents();
        }
        void SubscribeEvents() {
            this._toolBlock.NameChanging += ToolBlockOnNameChanging;
            // Only a block with a tool block ancestor listens for root changes; for an outermost
            // block the root is null.
            _rootToolBlock = GetRootToolBlock(_toolBlock);
            if(_rootToolBlock != null) {
                _rootToolBlock.Changed += RootToolBlockChanged;
            }
        }
        void UnsubscribeEvents() {
            this._toolBlock.NameChanging -= ToolBlockOnNameChanging;
            if(_rootToolBlock != null) {
                _rootToolBlock.Changed -= RootToolBlockChanged;
            }
        }
        public event EventHandler Disposing;
        public void OnOpenTool(object sender, OpenToolEventArgs e) {
            // Only nested tool blocks open as new documents, which share this document's UI,
            // controller and scheduler; other tools leave e unhandled.
            if(e.Tool is ToolBlock toolBlock) {
                _applicationUI.Documents.AddDocument(new SubToolBlockDocumentViewModel(_applicationUI, toolBlock, _toolChainController, _scheduler));
                e.Handled = true;
            }
        }
        public void UpdateToolBlock(ToolBlock newToolBlock) {
            // Detaches from the old block and its root before the fields point to the new one.
            UnsubscribeEvents();
            // When the old block sits in a tracking collection, the new one takes its exact index,
            // so the order of its siblings is kept. Otherwise only this document switches blocks.
            if(ToolBlock.Parent is ToolTrackingCollection collection) {
                // ContentId stays null during the swap and is worked out again from the new block
                // further down.
                ContentId = null;
                var index = collection.IndexOf(ToolBlock);
                collection.RemoveAt(index);
                collection.Insert(index, newToolBlock);
            }
            ToolBlock = _toolBlock = newToolBlock;
            Title = ToolBlock.Name;
            ToolTip = GetToolTip(ToolBlock);
            ContentId = ToolBlockNodeBase.GetToolBlockId(_toolBlock);
            // Subscribing again finds the root for the new block's position.
            SubscribeEvents();
            // The ToolBlock setter raises no notification of its own, so bindings are told here.
            this.RaisePropertyChanged(nameof(ToolBlock));
        }
        public delegate void ReplaceToolBlockDelegate();
    }
}
