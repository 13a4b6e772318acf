using Cognex.Vision.Framework;
using Cognex.VisionPro.Implementation.Internal;

namespace QuickBuild.Prototyping.ViewModels
{
    /// <summary>
    /// A document that edits a tool block; the editor shows ToolBlock and hands its requests to
    /// open a tool to OnOpenTool.
    /// </summary>
    public interface ISubToolBlockDocumentViewModel
    {
        ToolBlock ToolBlock { get; }
        void OnOpenTool(object sender, OpenToolEventArgs e);
    }
}
