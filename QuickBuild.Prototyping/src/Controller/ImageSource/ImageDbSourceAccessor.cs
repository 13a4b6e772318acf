/*
 * Serves images from one stream of an image database through a cursor that wraps around. The
 * database is looked up by id on every call, so removing it makes later calls throw. The
 * asynchronous path runs synchronously and returns a task that has already completed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Cognex.Vision;
using QuickBuild.Prototyping.Controller.ImageDb;

namespace QuickBuild.Prototyping.Controller.ImageSource
{
    public class ImageDbSourceAccessor : IImageSourceAccess
    {
        private readonly IImageDbService _imageDbService;
        private readonly Guid _databaseId;
        private readonly int _streamIndex;
        private int _currentImageIndex;

        public ImageDbSourceAccessor(IImageDbService dbService, Guid databaseId, int streamIndex)
        {
            _imageDbService = dbService;
            _databaseId = databaseId;
            _streamIndex = streamIndex;
        }

        /// <summary>
        /// The cursor starts at 0, so CurrentImage before any NextImage returns the first frame.
        /// </summary>
        public object CurrentImage() => GetDb().GetImage(_currentImageIndex, _streamIndex);

        public object NextImage()
        {
            MoveIndex(1);
            return CurrentImage();
        }

        /// <summary>
        /// If the image is not an IImage, the cast gives null instead of throwing.
        /// </summary>
        public Task<IImage> NextImageAsync() => Task.FromResult(NextImage() as IImage);

        public int ImageCount => GetDb().GetFrameList().Count;

        private IImageDbController GetDb()
        {
            // First throws InvalidOperationException once no database has this id.
            return _imageDbService.Databases.First(x => x.Id == _databaseId);
        }

        /// <summary>
        /// The cursor wraps in both directions. With FrameCount 3, index 2 plus 1 gives 3, which is
        /// above 2, so it resets to 0. With FrameCount 0 the last index is -1 and the cursor stays
        /// at 0.
        /// </summary>
        private void MoveIndex(int change)
        {
            var lastIndex = GetDb().Info.FrameCount - 1;

            _currentImageIndex += change;

            if (_currentImageIndex > lastIndex)
            {
                _currentImageIndex = 0;
            }
            
            if (_currentImageIndex < 0)
            {
                _currentImageIndex = lastIndex;
            }
        }
    }
}
