// Stand-in for an outside vision library that no registry serves: saving tool blocks and FIFO settings to files.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cognex.Vision.Acquisition;
using Cognex.Vision.Acquisition.GigE;
using Cognex.Vision.Framework;
using Cognex.Vision.Implementation;

namespace Cognex.Vision
{
    /// <summary>
    /// Writes tool blocks (their tools, pins and script, not pin values) and FIFO settings as JSON.
    /// A loaded FIFO is joined to its frame grabber when that grabber is present.
    /// </summary>
    public static class Serializer
    {
        public static void SaveObjectToFile(object obj, string path)
        {
            File.WriteAllText(path, Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        public static object LoadObjectFromFile(string path)
        {
            return Read(JsonNode.Parse(File.ReadAllText(path)));
        }

        internal static ToolBlock Copy(ToolBlock toolBlock) => (ToolBlock)Read(Write(toolBlock));

        private static JsonNode Write(object obj)
        {
            switch (obj)
            {
                case ToolBlock block:
                    return new JsonObject
                    {
                        ["Type"] = nameof(ToolBlock),
                        ["Name"] = block.Name,
                        ["ID"] = block.ID,
                        ["Script"] = block.Script,
                        ["Inputs"] = WritePins(block.Inputs),
                        ["Outputs"] = WritePins(block.Outputs),
                        ["Tools"] = new JsonArray(block.Tools.Select(Write).ToArray())
                    };
                case AcqFifo fifo:
                    return new JsonObject
                    {
                        ["Type"] = nameof(AcqFifo),
                        ["VideoFormat"] = fifo.VideoFormat,
                        ["TriggerModel"] = fifo.OwnedTriggerParams.TriggerModel.ToString(),
                        ["FrameGrabber"] = fifo.FrameGrabberUniqueID
                    };
                default:
                    throw new NotSupportedException($"{obj?.GetType().Name} cannot be saved.");
            }
        }

        private static object Read(JsonNode node)
        {
            switch ((string)node["Type"])
            {
                case nameof(ToolBlock):
                    var block = new ToolBlock((string)node["Name"], (string)node["ID"]) { Script = (string)node["Script"] };
                    ReadPins(node["Inputs"], block.Inputs);
                    ReadPins(node["Outputs"], block.Outputs);
                    foreach (var tool in node["Tools"].AsArray())
                    {
                        block.Tools.Add((ITool)Read(tool));
                    }

                    return block;
                case nameof(AcqFifo):
                    var uniqueId = (string)node["FrameGrabber"];
                    var frameGrabber = new FrameGrabberGigEReadOnlyCollection().FirstOrDefault(fg => fg.UniqueID == uniqueId);
                    return new AcqFifo(frameGrabber, uniqueId, (string)node["VideoFormat"],
                        Enum.Parse<AcqTriggerModelConstants>((string)node["TriggerModel"]));
                default:
                    throw new InvalidDataException("The file holds no object that can be loaded.");
            }
        }

        private static JsonArray WritePins(Rbbt.Core.EventList<ToolPin> pins) =>
            new JsonArray(pins.Select(p => (JsonNode)new JsonObject { ["Name"] = p.Name, ["Type"] = p.PinType.Type.FullName }).ToArray());

        private static void ReadPins(JsonNode pins, Rbbt.Core.EventList<ToolPin> target)
        {
            foreach (var pin in pins.AsArray())
            {
                var typeName = (string)pin["Type"];
                target.Add(new ToolPin((string)pin["Name"], Type.GetType(typeName) ?? typeof(IImage).Assembly.GetType(typeName, true)));
            }
        }
    }
}
