/*
 * Holds whether the application is busy and why, as reactive properties that change only through
 * its two methods.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Services.Implementation
{
    public partial class BusyIndicatorService : ReactiveObject, IBusyIndicatorService
    {
        [Reactive] public partial bool IsBusy { get; private set; }
        [Reactive] public partial string BusyMessage { get; private set; }

        public void SetBusyState(string message)
        {
            // The message is set before IsBusy, so observers of IsBusy already see the new
            // message.
            BusyMessage = message;
            IsBusy = true;
        }

        public void ClearBusyState()
        {
            IsBusy = false;
            BusyMessage = null;
        }
    }
}
