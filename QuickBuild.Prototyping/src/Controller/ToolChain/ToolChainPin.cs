/*
 * Exposes a tool pin's name and type name as reactive properties for binding. It follows renames
 * through the pin's Changed event until Dispose unsubscribes. Type is read only once.
 */
using System;
using Cognex.Vision;
using Cognex.Vision.Implementation;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    public partial class ToolChainPin : ReactiveUI.ReactiveObject, IDisposable
    {
        private ToolPin _toolPin;

        public ToolChainPin(ToolPin toolPin)
        {
            _toolPin = toolPin;
            Name = _toolPin.Name;
            Type = _toolPin.PinType.Name;
            _toolPin.Changed += ToolPin_Changed;
        }

        private void ToolPin_Changed(object sender, ChangedEventArgs e)
        {
            // The cast assumes only ToolPin raises this event.
            var toolPin = (ToolPin)sender;
            if (toolPin.Name != Name)
            {
                Name = toolPin.Name;
            }
        }

        [Reactive]
        public partial string Name { get; set; }

        [Reactive]
        public partial string Type { get; set; }

        public void Dispose()
        {
            _toolPin.Changed -= ToolPin_Changed;
        }
    }
}
