/*
 * Starts UI initialization through UIInit and exposes its completion event as an observable of
 * Unit. Each subscription attaches its own handler and removes it on unsubscribe; earlier
 * completions are not replayed.
 */
using System;
using System.Composition;
using System.Reactive;
using System.Reactive.Linq;
using Cognex.VisionPro.UI.Implementation;

namespace QuickBuild.Prototyping.Services
{
    [Export(typeof(ISecurityInitializer))]
    [Shared]
    public class SecurityInitializer : ISecurityInitializer
    {
        public IObservable<Unit> SecurityInitialized => Observable.FromEventPattern<EventHandler<UIInit.LoadTimes>, UIInit.LoadTimes>(
            h => UIInit.InitializeComplete += h, h => UIInit.InitializeComplete -= h).Select(_ => Unit.Default);

        public void InitializeSecurity()
        {
            UIInit.Init(false);
        }
    }
}
