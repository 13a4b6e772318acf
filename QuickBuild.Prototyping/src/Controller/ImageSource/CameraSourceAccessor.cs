/*
 * Acquires images from the camera whose id is given, using the acquisition FIFO found in the
 * cameras service. Both synchronous and asynchronous acquisition store the result as the last
 * image and raise NewImage. A missing FIFO or frame grabber yields null and raises no event. The
 * FIFO is resolved once at construction, so UpdateCamera must be called again after the camera
 * list changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Cognex.Vision;
using Cognex.Vision.Acquisition;
using QuickBuild.Prototyping.Services;

namespace QuickBuild.Prototyping.Controller.ImageSource
{
    public class CameraSourceAccessor : IImageSourceAccess
    {
        private readonly ICamerasService _camerasService;
        private readonly Guid _sourceId;
        private IImage _lastImage;

        public CameraSourceAccessor(ICamerasService camerasService, Guid sourceId)
        {
            _camerasService = camerasService;
            _sourceId = sourceId;

            // This resolves the FIFO now, so CurrentImage and NextImage work without a separate
            // setup call.
            UpdateCamera();
        }

        public object CurrentImage()
        {
            return _lastImage;
        }

        public object NextImage()
        {
            if (AcqFifo?.FrameGrabber == null)
            {
                _lastImage = null;
                return null;
            }

            // Only the image is kept; the out value that Acquire also returns is discarded.
            _lastImage = AcqFifo?.Acquire(out _);
            NewImage?.Invoke(this, EventArgs.Empty);

            return _lastImage;
        }

        public Task<IImage> NextImageAsync()
        {
            if (AcqFifo?.FrameGrabber == null)
            {
                _lastImage = null;
                return Task.FromResult((IImage) null);
            }

            // Manual and semi trigger models acquire through Acquire. Every other trigger model
            // waits through CompleteAcquire.
            if (AcqFifo.OwnedTriggerParams.TriggerModel == AcqTriggerModelConstants.Manual ||
                AcqFifo.OwnedTriggerParams.TriggerModel == AcqTriggerModelConstants.Semi)
            {
                return AcquireTask();
            }

            return CompleteAcquireTask();
        }

        private Task<IImage> AcquireTask()
        {
            // The continuation reads t.Result, so a failed acquisition faults the returned task
            // instead of raising NewImage. The event fires from the continuation, which need not
            // run on the caller's thread.
            return Task.Run(() => AcqFifo.Acquire(out _)).ContinueWith(t =>
            {
                _lastImage = t.Result;
                NewImage?.Invoke(this, EventArgs.Empty);
                return t.Result;
            });
        }

        private Task<IImage> CompleteAcquireTask()
        {
            return Task.Run(() => AcqFifo.CompleteAcquire(-1, out _, out _))
                .ContinueWith(
                    t =>
                    {
                        _lastImage = t.Result;
                        NewImage?.Invoke(this, EventArgs.Empty);
                        return t.Result;
                    });
        }

        /// <summary>
        /// A camera always reports one image, whatever it has acquired.
        /// </summary>
        public int ImageCount => 1;

        private IAcqFifo AcqFifo { get; set; }

        public event EventHandler NewImage;

        public void UpdateCamera()
        {
            // If no camera matches the id, FirstOrDefault gives null, and NextImage then treats
            // the camera as disconnected.
            AcqFifo = _camerasService.CameraInfos.FirstOrDefault(ci => ci.Id == _sourceId)?.AcqFifo;
        }
    }
}
