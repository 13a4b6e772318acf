/*
 * Presents one entry of an ImageFileCDB as a frame that is its own single acquisition-data item
 * and its own metadata source. Nothing is read at construction; the image and comment are fetched
 * from the parent by index on each request.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cognex.Vision.ImageFile;
using QuickBuild.Prototyping.Services.Properties;

namespace QuickBuild.Prototyping.Services.ImageDb.Cdb
{
    internal class CdbFrame : IFrame, IAcquisitionData, IMetadata
    {
        #region Construction

        public CdbFrame(ImageFileCDB parent, int index)
        {
            _parent = parent;
            _index = index;
        }

        #endregion

        #region Public Methods

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        public object GetAcquisitionData()
        {
            // Any exception from the parent's indexer is caught, so the caller gets null instead.
            try
            {
                return _parent[_index];
            }
            catch
            {}

            return null;
        }

        #endregion

        #region IFrame

        public IMetadata Metadata => this;
        public IAcquisitionData[] Data => new IAcquisitionData[] {this};

        #endregion

        #region IMetadata

        public object GetMetadata(string key)
        {
            // "Comment" is the only key supported, and the match is case-sensitive; it reads the
            // comment stored at this frame's index. Any other key throws ArgumentException.
            if (key == "Comment")
            {
                return _parent.ReadComment(_index);
            }

            throw new ArgumentException(string.Format(Resources.CdbFrameMetadataKeyErrorMessage, key));
        }

        #endregion
        
        private readonly int _index;
        private readonly ImageFileCDB _parent;
    }
}
