/*
 * Contract for a document controller over one tool chain. It binds named inputs to image sources
 * by id, looks up those bindings, saves its state for a workspace, and runs once, reruns, or runs
 * continuously with start and stop events.
 */
using System;
using System.Threading.Tasks;
using Cognex.Desktop.Tools.Docking;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.ViewModels;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    public interface IToolChainController : IDocumentController
    {
        IToolChainService Parent { get; }
        Guid Id { get; }

        IToolChain ToolChain { get; set; }
        ToolBlockInputConfig FilmstripSource { get; set; }

        void SetImageSource(string input, Guid? sourceId);
        (bool, ImageSourceInfo) TryGetSource(string inputName);
        ToolChainSavedData Save(string workspacePath);

        void RunNext();
        void Rerun();
        void StartContinuous();
        Task StopContinuous();
        event EventHandler ContinuousStarting;
        event EventHandler ContinuousStopped;
        bool IsRunningContinuously { get; }
        bool CanRun { get;}
    }
}
