/*
 * Exercises the camera service, the camera image accessor and recorder, and the comms service
 * against whatever frame grabber and comm card the environment reports. Each test gets a fresh
 * temp folder and camera service, and Dispose tears both down. AddCamera registers a camera built
 * on the single usable frame grabber, so any test that calls it needs exactly one grabber to be
 * reported. Saved camera files, image databases and the recorder's output are read back from the
 * temp folder to check what survives a round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Cognex.Filmstrip;
using Cognex.Vision;
using Cognex.Vision.Acquisition;
using Cognex.Vision.Comm;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb;
using ReactiveUI;
using Xunit;

namespace QuickBuild.Tests.Cameras
{
    public class CamerasTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own folder;
        /// Dispose deletes it with every file the test wrote.
        /// </summary>
        private readonly TempFolder _folder = new TempFolder();
        private readonly CamerasService _service = new CamerasService();

        public void Dispose()
        {
            // The service goes first and the folder last, because the folder's Dispose deletes
            // everything under its path.
            _service.Dispose();
            _folder.Dispose();
        }

        private async Task<CameraInfo> AddCamera(string name, string savedFileName = null, string model = null)
        {
            // Single throws unless exactly one usable frame grabber is reported, so the test fails
            // here instead of picking one grabber at random.
            var frameGrabber = (await _service.GetUsableFrameGrabbers()).Single();
            // A null model falls back to the grabber's name. Passing another model creates a
            // camera whose model no present grabber has, and the load test relies on that to get a
            // disconnected camera.
            var camera = new CameraInfo(_service, Guid.NewGuid(), frameGrabber.CreateAcqFifo(frameGrabber.GetCompatibleVideoFormat()),
                model ?? frameGrabber.Name, name, frameGrabber.SerialNumber, frameGrabber.Interface, true, null, savedFileName);
            _service.AddCamera(camera);
            return camera;
        }

        [Fact]
        public async Task SaveAndLoadBringCamerasBackConnectedWhenTheirModelIsPresent()
        {
            // The first camera matches the present grabber and gets a non-default trigger model,
            // so the load can be checked to restore it. The second camera names another model and
            // an explicit saved file name.
            var present = await AddCamera("Line camera");
            present.AcqFifo.OwnedTriggerParams.TriggerModel = AcqTriggerModelConstants.Auto;
            var missing = await AddCamera("Old camera", "Camera_Old", "Other model");

            _service.Save(_folder.Path);
            // Save is expected to write one index file plus one file per camera: the present
            // camera's file is named after its grabber's id, and the other keeps the name it was
            // given.
            Assert.True(File.Exists(_folder.File("Cameras.json")));
            Assert.True(File.Exists(_folder.File("Camera_GigE-SIM-0001")));
            Assert.True(File.Exists(_folder.File("Camera_Old")));
            // New empties the service, so the following Load must rebuild both cameras from the
            // folder alone.
            _service.New();
            Assert.Empty(_service.CameraInfos);
            Assert.True(_service.CanLoad(_folder.Path));
            await _service.Load(_folder.Path);

            // Cameras are keyed by Id, which survives the round trip, so each loaded camera can be
            // matched to the one added before saving.
            var loaded = _service.CameraInfos.ToDictionary(c => c.Id);
            Assert.Equal(2, loaded.Count);
            Assert.Equal(("Line camera", true), (loaded[present.Id].Name, loaded[present.Id].IsConnected));
            Assert.Equal("GigE-SIM-0001", loaded[present.Id].AcqFifo.FrameGrabber.UniqueID);
            Assert.Equal(AcqTriggerModelConstants.Auto, loaded[present.Id].AcqFifo.OwnedTriggerParams.TriggerModel);
            // A camera whose model has no grabber comes back disconnected and with an empty serial
            // number, yet it keeps its name.
            Assert.Equal(("Old camera", false, ""), (loaded[missing.Id].Name, loaded[missing.Id].IsConnected, loaded[missing.Id].SerialNumber));
        }

        [Fact]
        public async Task CameraSourceAccessorAcquiresANewImageFromTheCamera()
        {
            var camera = await AddCamera("Camera");
            var accessor = new CameraSourceAccessor(_service, camera.Id);
            var newImages = 0;
            accessor.NewImage += (_, _) => newImages++;

            // NextImage and NextImageAsync each acquire once and raise NewImage once, which gives
            // the count of 2. The pixel check shows that the second call made a new acquisition
            // and did not return the first image again.
            var first = (GreyImage)accessor.NextImage();
            var second = (GreyImage)await accessor.NextImageAsync();

            Assert.Equal(2, newImages);
            Assert.Same(second, accessor.CurrentImage());
            Assert.NotEqual(first.Pixels, second.Pixels);
            // An accessor for an unknown camera id gives null rather than throwing.
            Assert.Null(new CameraSourceAccessor(_service, Guid.NewGuid()).NextImage());
        }

        /// <summary>
        /// The camera raises NewImage on a pool thread; the recorder appends on the main thread
        /// scheduler, here a thread of the test's own.
        /// </summary>
        [Theory]
        [InlineData]
        [InlineData((byte)9)]
        public async Task CameraRecorderAppendsTheImagesAcquiredWhileRecordingOnTheMainThread(params byte[] existing)
        {
            // existing is empty in the first case and holds one value in the second, so appending
            // is checked on both an empty and a non-empty database.
            var camera = await AddCamera("Camera");
            var accessor = new CameraSourceAccessor(_service, camera.Id);
            var path = _folder.Cdb("recording.cdb", existing);
            var databases = new ImageDbService(new ImageDbFactory());
            databases.OpenDatabase(path);
            // An EventLoopScheduler runs all its work on one dedicated thread; that thread's id is
            // captured to compare every Changed event against.
            using var mainThread = new EventLoopScheduler();
            var mainThreadId = await Observable.Start(() => Environment.CurrentManagedThreadId, mainThread);
            var changedOn = new List<int>();
            databases.Databases[0].Changed += (_, _) => changedOn.Add(Environment.CurrentManagedThreadId);
            // The recorder is built while RxApp.MainThreadScheduler is replaced, and the original
            // is restored straight after. The test then expects the appends to run on the replaced
            // scheduler, even though the camera raises its images on another thread.
            var scheduler = RxApp.MainThreadScheduler;
            RxApp.MainThreadScheduler = mainThread;
            var recorder = new CameraRecorder(accessor) { Source = databases.Databases[0] };
            RxApp.MainThreadScheduler = scheduler;

            // This image arrives before recording starts, and the one after Hydrated arrives after
            // recording ends. The frame count check below confirms that only the two images in
            // between were added.
            await accessor.NextImageAsync();
            recorder.SetState(SubjectState.Recording);
            var recorded = new[] { await accessor.NextImageAsync(), await accessor.NextImageAsync() };
            recorder.SetState(SubjectState.Hydrated);
            await accessor.NextImageAsync();
            // Save runs on the same scheduler thread, so it runs after the appends already queued
            // there.
            await Observable.Start(databases.Databases[0].Save, mainThread);
            databases.Dispose();

            Assert.NotEmpty(changedOn);
            Assert.All(changedOn, id => Assert.Equal(mainThreadId, id));
            var saved = new ImageDbService(new ImageDbFactory());
            saved.OpenDatabase(path);
            // With one existing value, the reopened database must hold 3 frames: the existing
            // image at index 0, then the two recorded images at 1 and 2 in acquisition order.
            Assert.Equal(existing.Length + 2, saved.Databases[0].Info.FrameCount);
            Assert.Equal(existing, Enumerable.Range(0, existing.Length).Select(i => TempFolder.Pixel(saved.Databases[0].GetImage(i, 0))));
            Assert.Equal(recorded.Select(i => ((GreyImage)i).Pixels),
                Enumerable.Range(existing.Length, 2).Select(i => ((GreyImage)saved.Databases[0].GetImage(i, 0)).Pixels));
            saved.Dispose();
        }

        [Fact]
        public void RecordingNeedsADatabaseUnlessForced()
        {
            // An accessor for a random id and no Source database leaves CanRecord false until
            // ForceEnableRecording is set.
            var recorder = new CameraRecorder(new CameraSourceAccessor(_service, Guid.NewGuid()));
            Assert.False(recorder.CanRecord);

            recorder.ForceEnableRecording = true;

            Assert.True(recorder.CanRecord);
        }

        [Fact]
        public void CommsServiceFindsTheCardAndItsDigitalIoWhoseInputsChange()
        {
            // The test needs a comm card to be present. The inputs bank is expected to read
            // differently on two consecutive reads, and the outputs bank to read as zero.
            var comms = new CommsService();

            Assert.True(comms.CommCardAvailable);
            Assert.True(comms.DioAvailable);
            Assert.Equal(CommCardErrorConstants.None, comms.ErrorConstants);
            Assert.False(string.IsNullOrEmpty(comms.DeviceName));
            Assert.Equal(8, comms.DiscreteIo.GetNumLines(DioBankConstants.Inputs));
            Assert.True(comms.DiscreteIo.IsOutputBank(DioBankConstants.Outputs));
            Assert.NotEqual(comms.DiscreteIo.ReadLines(DioBankConstants.Inputs), comms.DiscreteIo.ReadLines(DioBankConstants.Inputs));
            Assert.Equal(0, comms.DiscreteIo.ReadLines(DioBankConstants.Outputs));
        }
    }
}
