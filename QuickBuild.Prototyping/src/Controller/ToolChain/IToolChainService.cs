/*
 * Contract for the service managing tool chains: it lists supported types and open chains, adds a
 * chain, opens one from a file, or removes one by id.
 */
using System;
using System.Collections.ObjectModel;
using QuickBuild.Services;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    public interface IToolChainService : IService
    {
        ToolChainType[] SupportedTypes { get; }
        ReadOnlyObservableCollection<IToolChainController> ToolChains { get; }

        void Add(string name, string toolChainType);

        void Open(string name, string toolChainType, string filename);

        void Remove(Guid toolChainId);
    }
}
