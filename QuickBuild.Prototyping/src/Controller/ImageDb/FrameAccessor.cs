/*
 * Wraps one frame index of an image database and fetches that frame again each time Frame is read.
 */
using QuickBuild.Prototyping.Services.ImageDb;
using ReactiveUI;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public class FrameAccessor : ReactiveObject
    {
        private readonly IImageDb _imageDb;
        private readonly int _index;

        public FrameAccessor(IImageDb imageDb, int index)
        {
            _imageDb = imageDb;
            _index = index;
        }

        /// <summary>
        /// Reading Frame blocks the calling thread until GetFrame's task completes, and a faulted
        /// task rethrows here.
        /// </summary>
        public IFrame Frame => _imageDb.GetFrame(_index).Result;
    }
}
