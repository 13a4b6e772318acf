/*
 * Checks that SecurityViewModel keeps the busy indicator showing until the security initializer
 * signals completion, using a fake initializer whose signal the test raises by hand. It also
 * checks that with the real SecurityInitializer in the test environment, security stays pending.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.ViewModels;
using QuickBuild.Services.Implementation;
using Xunit;

namespace QuickBuild.Tests.Security
{
    public class SecurityViewModelTests
    {
        /// <summary>
        /// Counts InitializeSecurity calls and exposes the subject behind SecurityInitialized, so
        /// the test decides when initialization ends.
        /// </summary>
        private class TestSecurityInitializer : ISecurityInitializer
        {
            public Subject<Unit> Initialized { get; } = new Subject<Unit>();
            public int Started { get; private set; }
            public IObservable<Unit> SecurityInitialized => Initialized;
            public void InitializeSecurity() => Started++;
        }

        [Fact]
        public void BusyMessageShowsUntilSecurityIsInitialized()
        {
            var initializer = new TestSecurityInitializer();
            var busy = new BusyIndicatorService();
            var security = new SecurityViewModel(initializer);

            security.Initialize(busy);
            Assert.Equal((true, "Initializing security...", true), (busy.IsBusy, busy.BusyMessage, security.SecurityPending));

            initializer.Initialized.OnNext(Unit.Default);
            // The second Initialize, after the signal, clears the busy state, yet Started shows
            // that security initialization was started only once.
            security.Initialize(busy);

            Assert.Equal((false, false, true), (busy.IsBusy, security.SecurityPending, security.SecurityInitialized));
            Assert.Equal(1, initializer.Started);
        }

        [Fact]
        public void WithoutALicenceTheStartStaysBehindTheBusyMessage()
        {
            var busy = new BusyIndicatorService();
            var security = new SecurityViewModel(new SecurityInitializer());

            security.Initialize(busy);

            Assert.True(busy.IsBusy);
            Assert.True(security.SecurityPending);
            Assert.False(security.SecurityInitialized);
        }
    }
}
