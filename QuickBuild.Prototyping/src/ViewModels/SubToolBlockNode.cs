using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Cognex.Vision.Framework;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Services;
using QuickBuild.Services.Utils;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    /// <summary>
    /// Explorer node for a tool block inside another one; it opens the nested block as a document,
    /// and renaming the node renames the block.
    /// </summary>
    public class SubToolBlockNode : ToolBlockNodeBase
    {
        public SubToolBlockNode(ToolBlock toolBlock, IApplicationUI appUI, IToolChainController toolChainController, IScheduler scheduler = null)
            : base(toolBlock, appUI, toolChainController, scheduler)
        {
            Name = toolBlock.Name;
            Description = Name;
            Icon = ImageLoader.LoadImage("CogToolBlock.ico");
            Execute = ReactiveCommand.Create(() =>
                appUI.Documents.AddDocument(new SubToolBlockDocumentViewModel(appUI, ToolBlock, toolChainController, scheduler)));

            this.WhenPropertyChanged(x => x.Name).Subscribe(x => ToolBlock.Name = x.Value).DisposeWith(_disposables);
        }

        /// <summary>
        /// A name is rejected when another tool of the same tool block already uses it.
        /// </summary>
        public override void Validate(string property, string value)
        {
            if (property != nameof(Name) || ToolBlock == null)
            {
                return;
            }

            if (ToolBlock.Parent is ToolTrackingCollection tools && tools.Any(t => t != ToolBlock && t.Name == value))
            {
                ValidationError = Properties.Resources.ToolNameValidationError;
                RaiseValidationEvents();
            }
            else if (HasError)
            {
                ClearError();
            }
        }
    }
}
