/*
 * Shows a tool chain's tool block as an expanded tree node and keeps its name in step with both
 * the chain controller and the tool block. It follows the controller when the controller swaps in
 * a new tool chain. It also rejects a name already used by another chain under the same parent.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using Cognex.Desktop.Tools.Docking;
using Cognex.Vision.Framework;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Services;
using QuickBuild.Services.Utils;

namespace QuickBuild.Prototyping.ViewModels
{
    public class ToolBlockNode : ToolBlockNodeBase
    {
        private readonly IToolChainController _toolChainController;
        
        public ToolBlockNode(IToolChainController toolChainController, ICommand executeCommand, ICommand removeCommand, IApplicationUI appUi, IScheduler scheduler = null)
            : base(toolChainController.ToolChain.ToolBlock, appUi, toolChainController, scheduler)
        {
            _toolChainController = toolChainController;
            ToolBlock = toolChainController.ToolChain.ToolBlock;
            
            Name = _toolChainController.Name;
            Description = Name;
            Execute = executeCommand;
            Remove = removeCommand;
            IsRelatedDocumentActive = false;
            IsExpanded = true;
            
            Icon = ImageLoader.LoadImage("CogToolBlock.ico");
            
            // Each name change is written to both the controller and the tool block.
            this.WhenPropertyChanged(x => x.Name).Subscribe(x => toolChainController.Name = x.Value);
            this.WhenPropertyChanged(x => x.Name).Subscribe(x => ToolBlock.Name = x.Value);
            // When the controller gets a new tool chain, the node switches to that chain's tool
            // block; a null or unchanged block is ignored.
            toolChainController.WhenPropertyChanged(x => x.ToolChain)
                .Subscribe(x => UpdateNodeOnToolChainChanged(x.Value.ToolBlock));
            
            AddMissingNodes();
        }

        private void UpdateNodeOnToolChainChanged(ToolBlock toolBlock)
        {
            if (toolBlock == null || toolBlock == ToolBlock)
            {
                return;
            }

            ToolBlock = toolBlock;
        }

        public override string RelatedDocumentId => _toolChainController?.Id.ToString();

        /// <summary>
        /// Only the Name property is checked, and nothing happens without a controller.
        /// </summary>
        public override void Validate(string property, string value)
        {
            if (property != nameof(Name))
            {
                return;
            }

            if (_toolChainController == null)
            {
                return;
            }

            // Other chains are filtered by Id so the node's own current name never counts as a
            // duplicate. Example: with chains named A and B, renaming B to A sets the error, while
            // keeping it as B does not.
            var exists = _toolChainController.Parent.ToolChains
                .Where(x => x.Id != _toolChainController.Id)
                .Select(x => x.Name)
                .Contains(value);

            if (exists)
            {
                ValidationError = Properties.Resources.ToolChainNameValidationError;
                RaiseValidationEvents();
            }
            else
            {
                // An existing error is cleared once the name is unique again; with no error set,
                // nothing is raised.
                if (HasError)
                {
                    ClearError();
                }
            }
        }
    }
}
