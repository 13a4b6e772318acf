using System;
using System.Reactive.Concurrency;
using Cognex.Filmstrip;
using Cognex.Vision;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb
{
    /// <summary>
    /// While recording, appends each new image of the camera to the Source database. The camera
    /// raises NewImage off the window's thread, and the database's Changed reaches bound data, so
    /// the append runs on the main thread scheduler taken at construction.
    /// </summary>
    internal class CameraRecorder : IRecorder
    {
        private readonly CameraSourceAccessor _cameraSourceAccessor;
        private readonly IScheduler _mainThreadScheduler = RxApp.MainThreadScheduler;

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
            if (Recording && Source is IImageDbController source && _cameraSourceAccessor.CurrentImage() is IImage image)
            {
                _mainThreadScheduler.Schedule(() => source.AddImage(image));
            }
        }
    }
}
