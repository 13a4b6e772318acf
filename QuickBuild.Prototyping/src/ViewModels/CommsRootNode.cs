/*
 * Shows the communications explorer root, which holds one fixed child: the digital I/O device
 * node. It has no dynamic children and no working Add action; its display name is refreshed when
 * the localization changes.
 */
using System.Composition;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using QuickBuild.Prototyping.Services;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using QuickBuild.Workspace.Explorer;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    public sealed class CommsRootNode : ExplorerNode, IRootExplorerNode
    {
        #region Fields

        private const string _settingKey = "Comms";
        private IApplicationUI _applicationUI;

        #endregion

        /// <summary>
        /// The scheduler may be null when no import is available; it is handed to both the base
        /// class and the child node.
        /// </summary>
        public CommsRootNode(IApplicationUI appUI, ICommsService commsService, ISettingsService settingsService,
            [Import(AllowDefault = true)] IScheduler scheduler = null)
            : base(appUI, settingsService, _settingKey, scheduler)
        {
            _applicationUI = appUI;
            Name = Properties.Resources.CommunicationsRootNodeDisplayName;
            IsExpanded = true;

            // The can-execute stream yields only false, so the command stays disabled and its
            // empty body never runs.
            Add = ReactiveCommand.Create(
                () =>
                {
                },
                Observable.Return(false));

            AddChild(new DioDeviceNode(_applicationUI, commsService, scheduler));
        }

        #region Properties

        /// <summary>
        /// Position of this root among the explorer roots; the cameras root uses 1.
        /// </summary>
        public int Order => 4;

        public ICommand Add { get; }

        #endregion

        protected override void OnLocalizationChanged(object sender, LocalizationChangedEventArgs e)
        {
            Name = Properties.Resources.CommunicationsRootNodeDisplayName;
        }
    }
}
