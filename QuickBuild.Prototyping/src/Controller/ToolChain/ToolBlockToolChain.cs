using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cognex.Vision;
using Cognex.Vision.Framework;
using Cognex.Vision.Implementation;
using DynamicData;
using QuickBuild.Prototyping.Utils;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    /// <summary>
    /// A tool chain made of one tool block. Its pins follow the block's inputs and outputs.
    /// </summary>
    public class ToolBlockToolChain : IToolChain
    {
        private const string InputImageName = "InputImage";

        /// <summary>
        /// A new tool block with one image input, so that the chain can take an image source.
        /// </summary>
        public ToolBlockToolChain() : this(new ToolBlock())
        {
            ToolBlock.Inputs.Add(new ToolPin(InputImageName, typeof(IImage)));
        }

        /// <summary>
        /// The tool block saved in the file.
        /// </summary>
        public ToolBlockToolChain(string filename) : this((ToolBlock)Serializer.LoadObjectFromFile(filename))
        {
        }

        private ToolBlockToolChain(ToolBlock toolBlock)
        {
            ToolBlock = toolBlock;
            Inputs = BindPins(toolBlock.Inputs);
            Outputs = BindPins(toolBlock.Outputs);
        }

        public ReadOnlyObservableCollection<ToolChainPin> Inputs { get; }
        public ReadOnlyObservableCollection<ToolChainPin> Outputs { get; }
        public string ToolChainType => "ToolBlock";
        public ToolBlock ToolBlock { get; }

        /// <summary>
        /// Sets each input that has a value by name, runs the block and gives the outputs by name.
        /// </summary>
        public Dictionary<string, object> Run(Dictionary<string, object> inputValues)
        {
            foreach (var pin in ToolBlock.Inputs)
            {
                if (inputValues.TryGetValue(pin.Name, out var value))
                {
                    pin.Value = value;
                }
            }

            ToolBlock.Run();
            return ToolBlock.Outputs.ToDictionary(p => p.Name, p => p.Value);
        }

        public void Export(string filename)
        {
            Serializer.SaveObjectToFile(ToolBlock, filename);
        }

        private static ReadOnlyObservableCollection<ToolChainPin> BindPins(Cognex.Rbbt.ICollection<ToolPin> pins)
        {
            new CollectionSource<ToolPin>(pins).SourceList.Connect()
                .Transform(p => new ToolChainPin(p))
                .DisposeMany()
                .Bind(out var bound)
                .Subscribe();
            return bound;
        }
    }
}
