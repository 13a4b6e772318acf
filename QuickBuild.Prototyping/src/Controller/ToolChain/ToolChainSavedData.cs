/*
 * Holds one tool chain's persisted settings, which ToolChainService serializes as an array into
 * ToolChains.json. Id holds Guid text. Sources maps input frame names to saved source data and
 * starts empty, never null.
 */
using System.Collections.Generic;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    public class ToolChainSavedData
    {
        public string FilmstripSource { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public Dictionary<string, ImageSourceSavedData> Sources { get; set; } = new Dictionary<string, ImageSourceSavedData>();
        public string ToolChainType { get; set; }
    }
}
