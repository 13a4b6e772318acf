using System;
using Cognex.Filmstrip;
using Cognex.Vision;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb
{
    /// <summary>
    /// While recording, appends each new image of the camera to the Source database.
    /// </summary>
    internal class CameraRecorder : IRecorder
    {
        private readonly CameraSourceAccessor _cameraSourceAccessor;

        public CameraRecorder(CameraSourceAccessor cameraSourceAccessor)
        {
            _cameraSourceAccessor = cameraSourceAccessor;
            _cameraSourceAccessor.NewImage += CameraSourceAccessorOnNewImage;
        }

        public IImageDbController Source { get; set; }
        public IAcquisitionSource AcquisitionSource { get; set; }

        /// <summary>
        /// Allows recording without a Source, for a database that is made when recording starts.
        /// </summary>
        public bool ForceEnableRecording { get; set; }

        public bool Recording { get; private set; }
        public bool CanRecord => ForceEnableRecording || Source != null;

        public void SetState(SubjectState state)
        {
            Recording = state == SubjectState.Recording;
        }

        private void CameraSourceAccessorOnNewImage(object sender, EventArgs e)
        {
            if (Recording && Source != null && _cameraSourceAccessor.CurrentImage() is IImage image)
            {
                Source.AddImage(image);
            }
        }
    }
}
