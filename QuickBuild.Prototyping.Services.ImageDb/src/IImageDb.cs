/*
 * Defines the contract for an image database source: name, path and state, frame count, appending
 * and deleting frames, reading frames by index, saving and closing, relocating through Fix, and a
 * Changed notification.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuickBuild.Prototyping.Services.ImageDb
{
    public interface IImageDb
    {
        string Name { get; set;}
        string SourcePath { get; }
        int FrameCount { get; }

        ImageDbInfo DbInfo { get; }

        ImageDbState State { get; }

        Task AppendFrame(IFrame frame);

        Task<int> AppendImage(Cognex.Vision.IImage image);

        Task DeleteFrames(int[] imageIndexes);

        Task<IFrame> GetFrame(int index);
        Task<IEnumerable<IFrame>> GetFrames(int[] imageIndexes);

        Task Save();

        Task Close();
        
        Task Fix(string path);

        event EventHandler Changed;
    }
}
