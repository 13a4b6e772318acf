// Stand-in for an outside vision library that no registry serves: cameras and their acquisition FIFOs, simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Cognex.Vision.Acquisition
{
    public enum AcqTriggerModelConstants
    {
        Manual,
        Auto,
        Semi
    }

    public class AcqTriggerParams
    {
        private readonly Action _changed;
        private AcqTriggerModelConstants _triggerModel;

        internal AcqTriggerParams(AcqTriggerModelConstants triggerModel, Action changed)
        {
            _triggerModel = triggerModel;
            _changed = changed;
        }

        public AcqTriggerModelConstants TriggerModel
        {
            get => _triggerModel;
            set
            {
                _triggerModel = value;
                _changed();
            }
        }
    }

    public interface IFrameGrabber
    {
        string Name { get; }
        string SerialNumber { get; }
        string Interface { get; }
        string UniqueID { get; }
        IEnumerable<string> AvailableVideoFormats { get; }
        IAcqFifo CreateAcqFifo(string videoFormat);
    }

    public interface IAcqFifo
    {
        event EventHandler<ChangedEventArgs> Changed;

        IFrameGrabber FrameGrabber { get; }
        AcqTriggerParams OwnedTriggerParams { get; }
        IImage Acquire(out int triggerNumber);
        IImage CompleteAcquire(int ticket, out int completeTicket, out int triggerNumber);
    }

    /// <summary>
    /// Acquires from its frame grabber: on request in the manual model, otherwise at the
    /// grabber's next trigger. A FIFO whose grabber is missing cannot acquire.
    /// </summary>
    public class AcqFifo : IAcqFifo
    {
        private int _triggerNumber;

        internal AcqFifo(IFrameGrabber frameGrabber, string frameGrabberUniqueId, string videoFormat, AcqTriggerModelConstants triggerModel)
        {
            FrameGrabber = frameGrabber;
            FrameGrabberUniqueID = frameGrabberUniqueId;
            VideoFormat = videoFormat;
            OwnedTriggerParams = new AcqTriggerParams(triggerModel, () => Changed?.Invoke(this, new ChangedEventArgs()));
        }

        public event EventHandler<ChangedEventArgs> Changed;

        public IFrameGrabber FrameGrabber { get; }
        public string FrameGrabberUniqueID { get; }
        public string VideoFormat { get; }
        public AcqTriggerParams OwnedTriggerParams { get; }

        public IImage Acquire(out int triggerNumber)
        {
            triggerNumber = Interlocked.Increment(ref _triggerNumber);
            return Grabber.NextImage();
        }

        public IImage CompleteAcquire(int ticket, out int completeTicket, out int triggerNumber)
        {
            Grabber.WaitForTrigger();
            completeTicket = ticket;
            return Acquire(out triggerNumber);
        }

        private GigE.SimulatedCamera Grabber =>
            FrameGrabber as GigE.SimulatedCamera ?? throw new InvalidOperationException("The camera is not connected.");
    }
}

namespace Cognex.Vision.Acquisition.GigE
{
    /// <summary>
    /// The GigE cameras found on the network: here one simulated camera.
    /// </summary>
    public class FrameGrabberGigEReadOnlyCollection : IEnumerable<IFrameGrabber>
    {
        private static readonly SimulatedCamera Camera = new SimulatedCamera();

        /// <summary>
        /// Refresh does nothing here, and the collection always yields the same single simulated
        /// camera, whereas a real GigE camera collection reflects the cameras found on the network.
        /// </summary>
        public void Refresh()
        {
        }

        public IEnumerator<IFrameGrabber> GetEnumerator() => ((IEnumerable<IFrameGrabber>)new IFrameGrabber[] { Camera }).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A camera that makes a 320 x 240 grey image, a diagonal ramp that moves on with every
    /// acquisition; its trigger fires every 100 ms.
    /// </summary>
    internal class SimulatedCamera : IFrameGrabber
    {
        private const int Width = 320;
        private const int Height = 240;
        private int _imageCount;

        public string Name => "Simulated GigE Camera";
        public string SerialNumber => "SIM-0001";
        public string Interface => "GigE";
        public string UniqueID => "GigE-SIM-0001";
        public IEnumerable<string> AvailableVideoFormats => new[] { "Generic GigEVision (Mono)", "Generic GigEVision (Bayer Color)" };

        public IAcqFifo CreateAcqFifo(string videoFormat) => new AcqFifo(this, UniqueID, videoFormat, AcqTriggerModelConstants.Manual);

        internal void WaitForTrigger() => Thread.Sleep(100);

        internal IImage NextImage()
        {
            var shift = Interlocked.Increment(ref _imageCount) * 8;
            var pixels = new byte[Width * Height];
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    pixels[y * Width + x] = (byte)(x + y + shift);
                }
            }

            return new GreyImage(Width, Height, pixels);
        }
    }
}
