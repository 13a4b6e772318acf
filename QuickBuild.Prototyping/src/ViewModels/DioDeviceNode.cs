/*
 * Provides the explorer node for the digital I/O device. Executing it either opens a status dialog
 * or explains why the device is unusable. Availability is checked first; otherwise the comms
 * service's error constant selects one of three error messages.
 */
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Input;
using QuickBuild.Prototyping.Services;
using QuickBuild.Services;
using QuickBuild.Services.Implementation;
using QuickBuild.Services.Utils;
using QuickBuild.Workspace.Explorer;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    internal class DioDeviceNode : ExplorerNode
    {
        /// <summary>
        /// The settings service and setting key are passed as null to the base, unlike the root
        /// nodes, which pass their own.
        /// </summary>
        public DioDeviceNode(IApplicationUI appUI, ICommsService commsService, IScheduler scheduler) : base(appUI, null, null, scheduler)
        {
            Name = Properties.Resources.DioDeviceNodeDisplayName;
            Icon = ImageLoader.LoadImage("InputOutput_20x.png");
            // Order of checks: if DIO is available, the status dialog opens and the error
            // constants are ignored. Otherwise HardwareInUse and IncompatibleFirmware each get
            // their own message, and any other constant falls through to the generic message.
            Execute = ReactiveCommand.Create(() =>
            {
                if (commsService.DioAvailable)
                {
                    // The status dialog is shown with no resizing.
                    appUI.Dialogs.Show(new DioStatusViewModel(commsService, null), ResizeMode.NoResize);
                    return;
                }

                if (commsService.ErrorConstants ==
                    CommCardErrorConstants.HardwareInUse)
                {
                    appUI.Dialogs.ShowErrorMessage(Properties.Resources
                        .DioDeviceNodeHardwareInUseErrorMessage);
                    return;
                }

                if (commsService.ErrorConstants ==
                    CommCardErrorConstants.IncompatibleFirmware)
                {
                    appUI.Dialogs.ShowErrorMessage(Properties.Resources
                        .DioDeviceNodeIncompatibleFirmwareErrorMessage);
                    return;
                }

                appUI.Dialogs.ShowErrorMessage(Properties.Resources
                    .DioDeviceNodeErrorMessage
                );
            });
        }

        protected override void OnLocalizationChanged(object sender,
            LocalizationChangedEventArgs e)
        {
            Name = Properties.Resources.DioDeviceNodeDisplayName;
        }
    }
}
