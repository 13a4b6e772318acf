/*
 * Tracks whether security setup has finished and shows a busy message while it runs. Initialize
 * starts the work only while SecurityInitialized is false. The initializer's observable signals
 * completion, which flips the two flags, clears the busy state and drops the subscription.
 */
using System; 
using System.Composition; 
using System.Reactive; 
using QuickBuild.Prototyping.Services; 
using QuickBuild.Prototyping.Properties; 
using QuickBuild.Services; 
using ReactiveUI; 
using ReactiveUI.SourceGenerators; 
namespace QuickBuild.Prototyping.ViewModels {
    [Export(typeof(SecurityViewModel))]
    [Shared]
    public partial class SecurityViewModel : ReactiveObject, ISecurityService {
        readonly ISecurityInitializer _securityInitializer;
        System.IDisposable _securityInitializationSubscription;
        IBusyIndicatorService _busyIndicator;
        [ImportingConstructor]
        public SecurityViewModel(ISecurityInitializer securityInitializer) {
            // Stays pending until the initializer signals completion.
            SecurityPending = true;
            this._securityInitializer = securityInitializer;
        }
        [Reactive]
        public partial bool SecurityPending { get; protected set; }
        [Reactive]
        public partial bool SecurityInitialized { get; protected set; }
        public void Initialize(IBusyIndicatorService busyIndicator) {
            _busyIndicator = busyIndicator;
            if(!this.SecurityInitialized) {
                _busyIndicator.SetBusyState(Resources.SecurityLoadingWaitingMessage);
                // The handler is attached before InitializeSecurity is called, so it is already in
                // place when initialization starts.
                _securityInitializationSubscription = this._securityInitializer.SecurityInitialized.Subscribe(_ => HandleSecurityInitialized());
                this._securityInitializer.InitializeSecurity();
            }
        }
        void HandleSecurityInitialized() {
            this.SecurityInitialized = true;
            this.SecurityPending = false;
            _busyIndicator.ClearBusyState();
            // Once the subscription is disposed, later signals from the initializer have no effect
            // here.
            _securityInitializationSubscription.Dispose();
        }
    }
}
