/*
 * Wraps one image that has already been loaded as a folder-database frame that is its own single
 * acquisition-data item.
 */
using Cognex.Vision.ImageFile;

namespace QuickBuild.Prototyping.Services.ImageDb.ImageFolder
{
    internal class FolderDbFrame : IFrame, IAcquisitionData
    {
        public FolderDbFrame(Cognex.Vision.IImage image)
        {
            _image = image;
        }

        public object GetAcquisitionData()
        {
            return _image;
        }

        #region IFrame

        /// <summary>
        /// Reading Metadata always throws NotImplementedException, so callers must not access it on
        /// this frame.
        /// </summary>
        public IMetadata Metadata => throw new System.NotImplementedException();
        public IAcquisitionData[] Data => new IAcquisitionData[]{this};

        #endregion
        
        private readonly Cognex.Vision.IImage _image;
    }
}
