/*
 * Contract for a runnable tool chain built on a ToolBlock. It has named input and output pins, a
 * type name, a run that maps input values to output values, and export to a file.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cognex.Rbbt.Core;
using Cognex.Vision;
using Cognex.Vision.Framework;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    public interface IToolChain
    {
        ReadOnlyObservableCollection<ToolChainPin> Inputs { get; }
        ReadOnlyObservableCollection<ToolChainPin> Outputs { get; }

        string ToolChainType { get; }

        ToolBlock ToolBlock { get; }

        Dictionary<string, object> Run(Dictionary<string, object> inputValues);
        void Export(string filename);
    }
}
