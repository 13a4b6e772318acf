/*
 * Presents one BMP, JPEG or PNG file as a read-only image database that has one frame while the
 * file exists. A FileSystemWatcher watches the file, and others watch each ancestor path segment.
 * Each watcher event re-checks whether the file exists on the application dispatcher and also
 * schedules Changed. State is Read when the file exists and Failed otherwise, and FrameCount
 * follows State. Fix points the database at another file and rebuilds the watchers, and Close
 * removes them. Append, delete and GetFrames throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Threading;
using Cognex.Vision;
using Cognex.Vision.ImageFile;
using QuickBuild.Prototyping.Services.ImageDb.ImageFile;

namespace QuickBuild.Prototyping.Services.ImageDb
{
    public class SingleImageFile : IImageDb
    {
        #region Construction

        public SingleImageFile(string sourcePath, IScheduler scheduler = null)
        {
            // With no scheduler given, this falls back to the dispatcher of the thread running the
            // constructor.
            _scheduler = scheduler ?? DispatcherScheduler.Current;
            // "C:\imgs\part.png" gives "part"; the file watcher is stored under this key.
            Name = Path.GetFileNameWithoutExtension(sourcePath);
            SourcePath = sourcePath;
            // No handler can be attached yet, so the Changed raised here reaches no one.
            SetStateBasedOn(sourcePath);

            RegisterWatchers();
        }

        #endregion

        #region Properties

        public string Name { get; set; }
        public string SourcePath { get; private set; }

        public int FrameCount
        {
            // The count comes from State only, not from the disk, so after a deletion it stays 1
            // until the dispatched state refresh runs.
            get { return State == ImageDbState.Failed ? 0 : 1; }
        }

        public ImageDbInfo DbInfo => new ImageDbInfo()
        {
            ImageStreams = new[] { new ImageStreamInfo("Source", 0) },
            FrameCount = FrameCount,
            Path = SourcePath,
            Name = Name
        };

        public ImageDbState State { get; private set; }

        #endregion

        #region Events

        public event EventHandler Changed;

        #endregion

        #region Public Methods

        public Task AppendFrame(IFrame frame)
        {
            throw new NotImplementedException();
        }

        public Task<int> AppendImage(IImage image)
        {
            throw new NotImplementedException();
        }

        public Task DeleteFrames(int[] imageIndexes)
        {
            throw new NotImplementedException();
        }

        public Task Fix(string path)
        {
            // The path is stored exactly as given. State is updated and Changed is raised before
            // the watchers are swapped.
            SourcePath = path;
            SetStateBasedOn(path);
            UnregisterWatchers();
            RegisterWatchers();
            return Task.CompletedTask;
        }

        /// <summary>
        /// index is ignored, so every call returns the file's first image. An unsupported extension
        /// such as ".tif" gives no loader, and null is returned instead of a Task.
        /// </summary>
        public Task<IFrame> GetFrame(int index)
        {
            var loader =
                ImageFileExtensions.Instance.GetLoaderByExtension(Path.GetExtension(SourcePath));
            if (loader == null) return null;

            try
            {
                // GetFullPath resolves a relative SourcePath against the current directory. The
                // loader is closed in finally even when Open throws.
                loader.Open(Path.GetFullPath(SourcePath), ImageFileModeConstants.Read);
                return Task.FromResult(
                    (IFrame) new ImageDbFrame(loader[0]));
            }
            finally
            {
                loader.Close();
            }
        }

        public Task<IEnumerable<IFrame>> GetFrames(int[] imageIndexes)
        {
            throw new NotImplementedException();
        }

        public Task Save()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// UnregisterWatchers runs on a thread-pool thread. State is not changed.
        /// </summary>
        public Task Close()
        {
            return Task.Run(UnregisterWatchers);
        }

        #endregion

        #region Private Methods

        private void SetStateBasedOn(string sourcePath)
        {
            State = File.Exists(sourcePath) ? ImageDbState.Read : ImageDbState.Failed;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void RegisterWatchers()
        {
            // An instance that starts as Failed watches nothing, so a file created later is only
            // picked up through Fix.
            if (!File.Exists(SourcePath)) return;
            RegisterWatcher();
            RegisterParentDirWatchers();
        }

        private void RegisterWatcher()
        {
            // The watcher sits in the file's folder, with the file name as its filter.
            _watchers.Add(this.Name,
                CreateFileSystemWatcher(Path.GetDirectoryName(SourcePath), Path.GetFileName(SourcePath) ?? ""));
        }

        /// <summary>
        /// Watches each path segment from its parent, so renaming or deleting any ancestor folder
        /// raises Changed. For "C:\a\b.png" it watches "C:\" for "a" and "C:\a\" for "b.png".
        /// </summary>
        private void RegisterParentDirWatchers()
        {
            string[] directories = SourcePath.Split("\\", StringSplitOptions.RemoveEmptyEntries);
            string parentDir = string.Empty;

            for (var i = 0; i <= directories.Length - 2; i++)
            {
                // The separator keeps a drive ("C:") rooted instead of relative to its current folder.
                parentDir = Path.Combine(parentDir, directories[i] + "\\");

                // The last iteration watches the file itself from its folder, as RegisterWatcher
                // already does, so a change to the file reaches WatcherOnChanged through both
                // watchers.
                _parentDirWatchers.Add(
                    CreateFileSystemWatcher(parentDir, directories[i + 1]));
            }
        }

        /// <summary>
        /// Removes the file watcher and every ancestor watcher, and leaves both collections empty
        /// so that RegisterWatchers can run again.
        /// </summary>
        private void UnregisterWatchers()
        {
            UnregisterWatcher();

            foreach (var watcher in _parentDirWatchers)
            {
                UnregisterWatcher(watcher);
            }

            _parentDirWatchers.Clear();
        }

        private void UnregisterWatcher()
        {
            // Every entry goes, since Name may have changed since the watcher was registered.
            foreach (var watcher in _watchers.Values)
            {
                UnregisterWatcher(watcher);
            }

            _watchers.Clear();
        }

        private void UnregisterWatcher(FileSystemWatcher watcher)
        {
            // Handlers are detached before Dispose so that the disposed watcher no longer refers
            // to this object.
            watcher.Changed -= WatcherOnChanged;
            watcher.Created -= WatcherOnChanged;
            watcher.Deleted -= WatcherOnChanged;
            watcher.Renamed -= WatcherOnChanged;

            watcher.Dispose();
        }

        private FileSystemWatcher CreateFileSystemWatcher(string basePath, string filter)
        {
            // Watchers do not include subdirectories. All four event kinds go to the same handler.
            var watcher = new FileSystemWatcher(basePath, filter)
            {
                IncludeSubdirectories = false,
                EnableRaisingEvents = true
            };

            watcher.Changed += WatcherOnChanged;
            watcher.Created += WatcherOnChanged;
            watcher.Deleted += WatcherOnChanged;
            watcher.Renamed += WatcherOnChanged;
            return watcher;
        }
        private void WatcherOnChanged(object sender, FileSystemEventArgs e)
        {
            // Watcher events are the only way State follows the disk: deleting the file or an
            // ancestor folder sets Failed, and recreating it sets Read. SetStateBasedOn raises
            // Changed too, so each watcher event produces two Changed events, one on the
            // application dispatcher and one on the scheduler.
            Application.Current.Dispatcher.BeginInvoke(() => this.SetStateBasedOn(this.SourcePath));
            _scheduler.Schedule(() => Changed?.Invoke(this, EventArgs.Empty));
        }
        #endregion


        #region Fields

        private readonly IScheduler _scheduler;
        /// <summary>
        /// Holds at most one watcher, stored under the value Name had when it was registered.
        /// </summary>
        private readonly IDictionary<string, FileSystemWatcher> _watchers = new Dictionary<string, FileSystemWatcher>();

        /// <summary>
        /// One watcher for each ancestor segment below the root, including the final one on the
        /// file.
        /// </summary>
        private readonly IList<FileSystemWatcher> _parentDirWatchers = new List<FileSystemWatcher>();

        #endregion
    }
}
