/*
 * Wraps one IImageDb as a document controller that exposes its path, info and state and forwards
 * frame reads, appends, deletes and saves, blocking on the database's tasks. At construction it
 * builds one ImageDbStreamInfo per image stream and then keeps those entries in step. Renaming the
 * controller pushes the new name into the database and into every entry, and each database Changed
 * event copies the current state onto them. Close detaches that handler before closing the
 * database.
 */
using System;
using System.Reactive.Linq;
using Cognex.Desktop.Tools.Docking;
using Cognex.Vision;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using QuickBuild.Prototyping.Services.ImageDb;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public partial class ImageDbController : ReactiveObject, IImageDbController
    {
        private readonly IImageDb _imageDb;

        /// <summary>
        /// Takes the name from the database itself and makes a fresh Guid, so each controller built
        /// this way gets a distinct Id.
        /// </summary>
        public ImageDbController(IImageDbService parent, IImageDb imageDb)
            : this(parent, imageDb, imageDb.Name, Guid.NewGuid())
        {
        }

        public ObservableCollectionExtended<ImageDbStreamInfo> StreamInfo { get; } =
            new ObservableCollectionExtended<ImageDbStreamInfo>();

        /// <summary>
        /// Lets a caller supply a name and Id, for example ones restored from a saved workspace.
        /// </summary>
        public ImageDbController(IImageDbService parent, IImageDb imageDb, string name, Guid id)
        {
            _imageDb = imageDb;

            Name = name;
            Id = id;
            Parent = parent;

            // Stream entries are only added here, one per image stream listed in the database info
            // at construction time.
            foreach (var info in _imageDb.DbInfo.ImageStreams)
            {
                StreamInfo.Add(new ImageDbStreamInfo
                {
                    DatabaseName = Name,
                    DatabaseId = Id,
                    StreamId = info.StreamId,
                    StreamName = info.Name,
                    State = imageDb.State,
                });
            }

            // A rename is copied into the database's Name and into the DatabaseName of every
            // stream entry.
            this.WhenPropertyChanged(x => x.Name).Subscribe(propValue =>
            {
                _imageDb.Name = propValue.Value;
                foreach (var item in StreamInfo)
                {
                    item.DatabaseName = propValue.Value;
                }
            });

            _imageDb.Changed += ImageDbOnChanged;
        }

        /// <summary>
        /// Handlers are attached directly to the database's event rather than routed through this
        /// controller.
        /// </summary>
        event EventHandler IImageDbController.Changed
        {
            add => _imageDb.Changed += value;
            remove => _imageDb.Changed -= value;
        }

        public IImageDb ImageDb => _imageDb;

        [Reactive]
        public partial string Name { get; set; }
        public string Path => _imageDb.SourcePath;
        public ImageDbInfo Info => _imageDb.DbInfo;
        public ImageDbState State => _imageDb.State;

        public IImageDbService Parent { get; }

        public Guid Id { get; }

        public object GetImage(int frameIndex, int streamIndex)
        {
            try
            {
                // Blocks on the frame task. Any exception, such as a frame or stream index out of
                // range, makes this return null.
                return _imageDb.GetFrame(frameIndex).Result.Data[streamIndex].GetAcquisitionData();
            }
            catch
            {
                return null;
            }
        }

        public void DeleteImage(int[] frameIndexes)
        {
            _imageDb.DeleteFrames(frameIndexes);
        }

        public int AddImage(IImage image)
        {
            // Blocks until the append task completes and returns its integer result.
            return _imageDb.AppendImage(image).Result;
        }

        public void Save()
        {
            // Blocks the calling thread until the database has finished saving.
            _imageDb.Save().Wait();
        }

        public ObservableCollectionExtended<FrameAccessor> GetFrameList()
        {
            // Builds a new snapshot on each call, with one FrameAccessor per frame from 0 to
            // FrameCount - 1. For example, 3 frames give accessors for 0, 1 and 2.
            var frameList = new ObservableCollectionExtended<FrameAccessor>();
            for (var i = 0; i < _imageDb.FrameCount; i++)
            {
                frameList.Add(new FrameAccessor(_imageDb, i));
            }

            return frameList;
        }

        public void Reconfigure(string path)
        {
            _imageDb.Fix(path);
        }

        private void ImageDbOnChanged(object sender, EventArgs e)
        {
            // Each stream entry takes on the database's current state.
            foreach (var info in StreamInfo)
            {
                info.State = _imageDb.State;
            }
        }

        public void Close()
        {
            if (_imageDb == null)
            {
                return;
            }

            // Detached first, so Changed events raised later no longer update the stream entries.
            _imageDb.Changed -= ImageDbOnChanged;
            _imageDb?.Close();
        }
    }
}
