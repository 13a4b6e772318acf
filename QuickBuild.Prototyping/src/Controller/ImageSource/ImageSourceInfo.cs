/*
 * Describes one selectable image source, either a camera or a stream of an image database, for
 * display in the UI. Each constructor copies state from its source object and subscribes to that
 * object's PropertyChanged. Later changes then refresh the name, the connection or database state,
 * and the icon. Equality depends only on SourceId and StreamId.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Services.Utils;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.Controller.ImageSource
{
    public partial class ImageSourceInfo : ReactiveObject
    {
        /// <summary>
        /// Leaves every property at its default and Icon null.
        /// </summary>
        public ImageSourceInfo()
        {
        }

        /// <summary>
        /// A camera has no streams, so its StreamId is fixed at 0.
        /// </summary>
        public ImageSourceInfo(ICameraInfo cameraInfo)
        {
            Source = cameraInfo.Name;
            SourceId = cameraInfo.Id;
            StreamId = 0;
            SourceType = ImageSourceType.Camera;
            // A null FIFO, as for a camera whose settings could not be loaded, or a null frame
            // grabber marks the camera as disconnected.
            IsCameraConnected = cameraInfo.AcqFifo?.FrameGrabber != null;
            // The handler re-reads name and connection on any property change, not only the one
            // that fired.
            cameraInfo.PropertyChanged += CameraInfoPropertyChanged;

            UpdateIcon();
        }

        /// <summary>
        /// Events from senders that are not ICameraInfo are ignored.
        /// </summary>
        private void CameraInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is ICameraInfo cameraInfo))
            {
                return;
            }

            Source = cameraInfo.Name;
            IsCameraConnected = cameraInfo.AcqFifo?.FrameGrabber != null;

            UpdateIcon();
        }

        /// <summary>
        /// Source holds the database name and Stream the stream name. SourceId is the database id.
        /// </summary>
        public ImageSourceInfo(ImageDbStreamInfo streamInfo)
        {
            Source = streamInfo.DatabaseName;

            SourceId = streamInfo.DatabaseId;
            Stream = streamInfo.StreamName;
            StreamId = streamInfo.StreamId;
            SourceType = ImageSourceType.ImageDatabase;
            State = streamInfo.State;

            streamInfo.PropertyChanged += StreamInfoOnPropertyChanged;
            UpdateIcon();
        }

        /// <summary>
        /// Only the database name and state are refreshed. The stream name and ids stay as they
        /// were built.
        /// </summary>
        private void StreamInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is ImageDbStreamInfo streamInfo))
            {
                return;
            }

            Source = streamInfo.DatabaseName;
            State = streamInfo.State;

            UpdateIcon();
        }

        /// <summary>
        /// Reads SourceType, IsCameraConnected and State, so the constructors call it only after
        /// setting them. Each call loads the icon image again through ImageLoader.
        /// </summary>
        private void UpdateIcon()
        {
            if (SourceType == ImageSourceType.Camera)
            {
                if (IsCameraConnected)
                {
                    Icon = (BitmapSource)ImageLoader.LoadImage(@"VideoCamera_20x.png");
                }
                else
                {
                    Icon = (BitmapSource)ImageLoader.LoadImage(@"VideoCameraMissing_20x.png");
                }
            }
            else
            {
                // A failed database shows the missing icon. Update, Write, Closed and any other
                // state share the performance icon.
                switch (State)
                {
                    case ImageDbState.Failed:
                        Icon = (BitmapSource)ImageLoader.LoadImage(@"DatabaseMissing_20x.png");
                        break;
                    case ImageDbState.Read:
                        Icon = (BitmapSource)ImageLoader.LoadImage(@"DatabaseReadonly_20x.png");
                        break;
                    case ImageDbState.Update:
                    case ImageDbState.Write:
                    case ImageDbState.Closed:
                    default:
                        Icon = (BitmapSource)ImageLoader.LoadImage(@"DatabasePerformance_20x.png");
                        break;
                }
            }
        }

        /// <summary>
        /// Only Source and Icon raise change notifications. The plain properties below do not, so
        /// bindings to them see no updates.
        /// </summary>
        [Reactive]
        public partial string Source { get; set; }

        public Guid SourceId { get; set; }
        public string Stream { get; set; }
        public int StreamId { get; set; }
        private bool IsCameraConnected { get; set; }
        private ImageDbState State { get; set; }
        public ImageSourceType SourceType { get; set; }

        [Reactive]
        public partial BitmapSource Icon { get; set; }

        public override bool Equals(object obj) => obj is ImageSourceInfo item && Equals(item);

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal items hash alike. Name and
        /// SourceType play no part.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(SourceId, StreamId);

        /// <summary>
        /// A null argument makes p?.StreamId null, which never equals an int, so the result is
        /// false.
        /// </summary>
        public bool Equals(ImageSourceInfo p) => StreamId == p?.StreamId && SourceId == p?.SourceId;

        /// <summary>
        /// With a null left side, the operator is true only when the right side is null as well.
        /// </summary>
        public static bool operator ==(ImageSourceInfo lhs, ImageSourceInfo rhs) => lhs?.Equals(rhs) ?? rhs is null;

        /// <summary>
        /// This calls the static object.Equals, which handles nulls and then uses the override
        /// above, so it agrees with ==.
        /// </summary>
        public static bool operator !=(ImageSourceInfo lhs, ImageSourceInfo rhs) => !Equals(lhs, rhs);
    }
}
