/*
 * Presents a folder of BMP, JPEG and PNG files as a read-only image database whose frames are the
 * matching files. The files are listed again from disk on every access. FileSystemWatchers watch
 * the folder, with one per supported extension, and also watch each ancestor path segment. Their
 * events are raised as Changed through the scheduler. State is Read while the folder exists and
 * Failed otherwise, and ImageFiles also sets Failed when it finds the folder gone. Fix points the
 * database at another folder and rebuilds the watchers, and Close removes them. Append, delete and
 * GetFrames throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using Cognex.Vision;
using Cognex.Vision.ImageFile;

namespace QuickBuild.Prototyping.Services.ImageDb.ImageFolder
{
    public class ImageFolderDb : IImageDb
    {
        #region Construction

        public ImageFolderDb(string sourcePath, IScheduler scheduler = null)
        {
            // With no scheduler given, this falls back to the dispatcher of the thread running the
            // constructor, so events from watcher threads are raised there.
            _scheduler = scheduler ?? DispatcherScheduler.Current;
            Name = sourcePath;
            // A trailing backslash is added only when missing, so "C:\imgs" becomes "C:\imgs\".
            // Name keeps the path exactly as given.
            SourcePath = sourcePath.EndsWith("\\", StringComparison.Ordinal) ? sourcePath : sourcePath + "\\";
            // No handler can be attached before the constructor returns, so the Changed raised
            // inside SetStateBasedOn reaches no one here.
            SetStateBasedOn(sourcePath);

            RegisterWatchers();
        }

        #endregion

        #region Properties

        public string Name { get; set; }
        public string SourcePath { get; private set; }
        public ImageDbState State { get; private set; }

        /// <summary>
        /// When State is not Failed, every read lists the folder again, and that listing can itself
        /// set State to Failed.
        /// </summary>
        public int FrameCount => State == ImageDbState.Failed ? 0 : ImageFiles.Length;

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
            // Unlike the constructor, the backslash is appended here without checking for one.
            SourcePath = path + "\\";
            // State is updated and Changed is raised before the watchers are swapped. New watchers
            // are created only if the new folder exists.
            SetStateBasedOn(path);
            UnregisterWatchers();
            RegisterWatchers();
            return Task.CompletedTask;
        }

        public Task<IFrame> GetFrame(int index)
        {
            // The index refers to a position in a fresh listing, in the order Directory.GetFiles
            // returns. Each call gets its own loader because Instance constructs a new object.
            var loader =
                ImageFileExtensions.Instance.GetLoaderByExtension(Path.GetExtension(this.ImageFiles[index]));
            if (loader == null) return null;

            try
            {
                // The image is read as entry 0, and the loader is closed in finally even when Open
                // throws. The frame keeps the image object returned by loader[0].
                loader.Open(this.ImageFiles[index], ImageFileModeConstants.Read);
                return Task.FromResult((IFrame)new FolderDbFrame(loader[0]));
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

        /// <summary>
        /// Nothing is written, because this database never changes any files.
        /// </summary>
        public Task Save()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// UnregisterWatchers runs on a thread-pool thread, and the task completes when it
        /// finishes. State is not changed.
        /// </summary>
        public Task Close()
        {
            return Task.Run(UnregisterWatchers);
        }

        private void RegisterWatchers()
        {
            // When the folder is missing, no watchers are created; Fix is the only later caller.
            if (!Directory.Exists(SourcePath))
                return;

            foreach (var extension in ImageFileExtensions.Instance.SupportedExtensions)
            {
                RegisterWatcher(extension);
            }

            RegisterParentDirWatchers();
        }

        private void RegisterWatcher(string extension)
        {
            // Dictionary.Add throws if the extension is already registered, so this must only run
            // after UnregisterWatchers has emptied _watchers, as Fix does.
            _watchers.Add(extension, CreateFileSystemWatcher(SourcePath, "*" + extension));
        }

        /// <summary>
        /// For "C:\imgs\set1\", the path splits into "C:", "imgs" and "set1". The loop then watches
        /// "C:\" for "imgs" and "C:\imgs\" for "set1", so renaming or deleting either folder is
        /// noticed.
        /// </summary>
        private void RegisterParentDirWatchers()
        {
            string[] directories = SourcePath.Split("\\", StringSplitOptions.RemoveEmptyEntries);
            string parentDir = string.Empty;

            for (var i = 0; i <= directories.Length - 2; i++)
            {
                // The separator keeps a drive ("C:") rooted instead of relative to its current folder.
                parentDir = Path.Combine(parentDir, directories[i] + "\\");

                _parentDirWatchers.Add(
                    CreateFileSystemWatcher(parentDir, directories[i + 1]));
            }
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

        /// <summary>
        /// Extensions with no registered watcher are skipped by TryGetValue, so this also works
        /// when RegisterWatchers returned early.
        /// </summary>
        private void UnregisterWatchers()
        {
            foreach (var extension in ImageFileExtensions.Instance.SupportedExtensions)
            {
                UnregisterWatcher(extension);
            }

            foreach (var watcher in _parentDirWatchers)
            {
                UnregisterWatcher(watcher);
            }
            
            // The list is cleared after disposal so that a later RegisterParentDirWatchers starts
            // empty.
            _parentDirWatchers.Clear();
        }

        private void UnregisterWatcher(string extension)
        {
            if (!_watchers.TryGetValue(extension, out var watcher)) return;
            UnregisterWatcher(watcher);
            _watchers.Remove(extension);
        }

        private void UnregisterWatcher(FileSystemWatcher watcher)
        {
            watcher.Changed -= WatcherOnChanged;
            watcher.Created -= WatcherOnChanged;
            watcher.Deleted -= WatcherOnChanged;
            watcher.Renamed -= WatcherOnChanged;

            watcher.Dispose();
        }

        #endregion

        #region Events

        public event EventHandler Changed;

        #endregion

        #region Private Methods

        /// <summary>
        /// Reading FrameCount here lists the folder and can set State to Failed.
        /// </summary>
        public ImageDbInfo DbInfo => new ImageDbInfo()
        {
            ImageStreams = new[] {new ImageStreamInfo("Source", 0)},
            FrameCount = FrameCount,
            Path = SourcePath,
            Name = Name
        };

        /// <summary>
        /// Lists the top-level files and keeps those whose upper-cased extension is supported, so
        /// "a.Png" is included and "a.tif" is not. If the folder is missing, State becomes Failed
        /// and Changed is raised synchronously on the calling thread on every access, and an empty
        /// array is returned.
        /// </summary>
        private string[] ImageFiles
        {
            get
            {
                if (!Directory.Exists(this.SourcePath))
                {
                    this.State = ImageDbState.Failed;
                    this.Changed?.Invoke(this, EventArgs.Empty);
                    return new string[0];
                }

                return Directory.GetFiles(this.SourcePath, "*.*")
                    .Where(p => ImageFileExtensions.Instance.SupportedExtensions.Contains(Path.GetExtension(p).ToUpper()))
                    .ToArray();
            }
        }

        private void SetStateBasedOn(string sourcePath)
        {
            // Changed is raised whether or not State actually changed.
            State = Directory.Exists(sourcePath) ? ImageDbState.Read : ImageDbState.Failed;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void WatcherOnChanged(object sender, FileSystemEventArgs e)
        {
            // Watcher events arrive on background threads, so Changed is scheduled instead of
            // raised directly. State is not recomputed here; only ImageFiles and Fix update it.
            _scheduler.Schedule(() => Changed?.Invoke(this, EventArgs.Empty));
        }

        #endregion

        #region Fields

        private readonly IScheduler _scheduler;
        /// <summary>
        /// Keyed by upper-case extension such as ".BMP"; holds one watcher per key on the folder
        /// itself.
        /// </summary>
        private readonly IDictionary<string, FileSystemWatcher> _watchers = new Dictionary<string, FileSystemWatcher>();

        /// <summary>
        /// One watcher for each ancestor segment below the root, rebuilt on every Fix.
        /// </summary>
        private readonly IList<FileSystemWatcher> _parentDirWatchers = new List<FileSystemWatcher>();

        #endregion
    }
}
