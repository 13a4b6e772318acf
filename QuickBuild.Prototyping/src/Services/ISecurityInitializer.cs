using System;
using System.Reactive;

namespace QuickBuild.Prototyping.Services
{
    /// <summary>
    /// Starts the vision library's security layer; SecurityInitialized signals when it is ready.
    /// </summary>
    public interface ISecurityInitializer
    {
        IObservable<Unit> SecurityInitialized { get; }
        void InitializeSecurity();
    }
}
