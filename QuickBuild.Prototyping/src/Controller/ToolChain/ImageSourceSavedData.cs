using System;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    /// <summary>
    /// The image source saved for one input of a tool chain; null when the input has none.
    /// </summary>
    public class ImageSourceSavedData
    {
        public Guid? SourceId { get; set; }
    }
}
