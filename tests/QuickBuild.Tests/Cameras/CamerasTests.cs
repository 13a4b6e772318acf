using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cognex.Filmstrip;
using Cognex.Vision;
using Cognex.Vision.Acquisition;
using Cognex.Vision.Comm;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb;
using Xunit;

namespace QuickBuild.Tests.Cameras
{
    public class CamerasTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();
        private readonly CamerasService _service = new CamerasService();

        public void Dispose()
        {
            _service.Dispose();
            _folder.Dispose();
        }

        private async Task<CameraInfo> AddCamera(string name, string savedFileName = null, string model = null)
        {
            var frameGrabber = (await _service.GetUsableFrameGrabbers()).Single();
            var camera = new CameraInfo(_service, Guid.NewGuid(), frameGrabber.CreateAcqFifo(frameGrabber.GetCompatibleVideoFormat()),
                model ?? frameGrabber.Name, name, frameGrabber.SerialNumber, frameGrabber.Interface, true, null, savedFileName);
            _service.AddCamera(camera);
            return camera;
        }

        [Fact]
        public async Task SaveAndLoadBringCamerasBackConnectedWhenTheirModelIsPresent()
        {
            var present = await AddCamera("Line camera");
            present.AcqFifo.OwnedTriggerParams.TriggerModel = AcqTriggerModelConstants.Auto;
            var missing = await AddCamera("Old camera", "Camera_Old", "Other model");

            _service.Save(_folder.Path);
            Assert.True(File.Exists(_folder.File("Cameras.json")));
            Assert.True(File.Exists(_folder.File("Camera_GigE-SIM-0001")));
            Assert.True(File.Exists(_folder.File("Camera_Old")));
            _service.New();
            Assert.Empty(_service.CameraInfos);
            Assert.True(_service.CanLoad(_folder.Path));
            await _service.Load(_folder.Path);

            var loaded = _service.CameraInfos.ToDictionary(c => c.Id);
            Assert.Equal(2, loaded.Count);
            Assert.Equal(("Line camera", true), (loaded[present.Id].Name, loaded[present.Id].IsConnected));
            Assert.Equal("GigE-SIM-0001", loaded[present.Id].AcqFifo.FrameGrabber.UniqueID);
            Assert.Equal(AcqTriggerModelConstants.Auto, loaded[present.Id].AcqFifo.OwnedTriggerParams.TriggerModel);
            Assert.Equal(("Old camera", false, ""), (loaded[missing.Id].Name, loaded[missing.Id].IsConnected, loaded[missing.Id].SerialNumber));
        }

        [Fact]
        public async Task CameraSourceAccessorAcquiresANewImageFromTheCamera()
        {
            var camera = await AddCamera("Camera");
            var accessor = new CameraSourceAccessor(_service, camera.Id);
            var newImages = 0;
            accessor.NewImage += (_, _) => newImages++;

            var first = (GreyImage)accessor.NextImage();
            var second = (GreyImage)await accessor.NextImageAsync();

            Assert.Equal(2, newImages);
            Assert.Same(second, accessor.CurrentImage());
            Assert.NotEqual(first.Pixels, second.Pixels);
            Assert.Null(new CameraSourceAccessor(_service, Guid.NewGuid()).NextImage());
        }

        [Fact]
        public async Task CameraRecorderAppendsOnlyTheImagesAcquiredWhileRecording()
        {
            var camera = await AddCamera("Camera");
            var accessor = new CameraSourceAccessor(_service, camera.Id);
            var databases = new ImageDbService(new ImageDbFactory());
            databases.OpenDatabase(_folder.Cdb("recording.cdb"));
            var recorder = new CameraRecorder(accessor) { Source = databases.Databases[0] };

            accessor.NextImage();
            recorder.SetState(SubjectState.Recording);
            var recorded = new[] { accessor.NextImage(), accessor.NextImage() };
            recorder.SetState(SubjectState.Hydrated);
            accessor.NextImage();

            Assert.Equal(2, databases.Databases[0].Info.FrameCount);
            Assert.Equal(recorded.Select(i => ((GreyImage)i).Pixels),
                Enumerable.Range(0, 2).Select(i => ((GreyImage)databases.Databases[0].GetImage(i, 0)).Pixels));
            databases.Dispose();
        }

        [Fact]
        public void RecordingNeedsADatabaseUnlessForced()
        {
            var recorder = new CameraRecorder(new CameraSourceAccessor(_service, Guid.NewGuid()));
            Assert.False(recorder.CanRecord);

            recorder.ForceEnableRecording = true;

            Assert.True(recorder.CanRecord);
        }

        [Fact]
        public void CommsServiceFindsTheCardAndItsDigitalIo()
        {
            var comms = new CommsService();

            Assert.True(comms.CommCardAvailable);
            Assert.True(comms.DioAvailable);
            Assert.Equal(CommCardErrorConstants.None, comms.ErrorConstants);
            Assert.False(string.IsNullOrEmpty(comms.DeviceName));
            Assert.Equal(8, comms.DiscreteIo.GetNumLines(DioBankConstants.Inputs));
            Assert.True(comms.DiscreteIo.IsOutputBank(DioBankConstants.Outputs));
        }
    }
}
