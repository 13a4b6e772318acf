/*
 * Keeps, for each tool chain input name, the chosen image source id and a lazily created view of
 * that source, and feeds images from those views into the chain. RunNext builds the image set and
 * runs the chain, and Rerun repeats the last set. StartContinuous loops RunNext on a worker task
 * until StopContinuous cancels it and awaits the task. Both dictionaries are guarded by one lock
 * on _sources, which SetImageSource, TryGetSource, GetSourceView and Save all take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.ViewModels;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    /// <summary>
    /// Runs one tool chain with an image source per image input: each run gives every input the
    /// next image of its source. The chain is saved as "Name.vpp" in the workspace folder.
    /// </summary>
    public partial class ToolChainController : ReactiveObject, IToolChainController
    {
        /// <summary>
        /// Pins whose Type string equals this are the only inputs RunNext feeds; inputs of any
        /// other type are left out of the value set.
        /// </summary>
        private const string ImageTypeName = "Cognex::Vision::IImage";
        private readonly IImageSourceProvider _imageSourceProvider;
        /// <summary>
        /// Maps an input name to its chosen source id. A null id is kept as an entry and saved, but
        /// TryGetSource treats it as no source.
        /// </summary>
        private readonly Dictionary<string, Guid?> _sources = new Dictionary<string, Guid?>();
        /// <summary>
        /// Caches a source view per input, including null when the input had no source at lookup.
        /// An entry is dropped only by SetImageSource for that input, so a cached null stays until
        /// then.
        /// </summary>
        private readonly Dictionary<string, IImageSourceAccess> _sourceViews = new Dictionary<string, IImageSourceAccess>();
        /// <summary>
        /// Replaced rather than changed in place on each RunNext, so Rerun hands the chain exactly
        /// the images of the last run.
        /// </summary>
        private Dictionary<string, object> _currentImages = new Dictionary<string, object>();
        private CancellationTokenSource _continuousCancellation;
        private Task _continuousRun;

        public ToolChainController(IToolChainService parent, IToolChain toolChain, string name, Guid id,
            IImageSourceProvider imageSourceProvider, string filmstripSource)
        {
            Parent = parent;
            ToolChain = toolChain;
            Name = name;
            Id = id;
            _imageSourceProvider = imageSourceProvider;
            // Until a document picks the input itself, only the saved input name is known.
            FilmstripSource = filmstripSource == null ? null : new ToolBlockInputConfig(null, null) { Name = filmstripSource };
        }

        public event EventHandler ContinuousStarting;
        public event EventHandler ContinuousStopped;

        public IToolChainService Parent { get; }
        public Guid Id { get; }
        [Reactive] public partial string Name { get; set; }
        [Reactive] public partial IToolChain ToolChain { get; set; }
        public ToolBlockInputConfig FilmstripSource { get; set; }
        public bool IsRunningContinuously { get; private set; }
        /// <summary>
        /// False while the continuous loop is active, so callers that check it don't start a single
        /// run alongside the loop's runs.
        /// </summary>
        public bool CanRun => ToolChain != null && !IsRunningContinuously;

        public void SetImageSource(string input, Guid? sourceId)
        {
            lock (_sources)
            {
                _sources[input] = sourceId;
                // Dropping the cached view makes the next GetSourceView create one for the new
                // source, or cache null for a null id.
                _sourceViews.Remove(input);
            }
        }

        public (bool, ImageSourceInfo) TryGetSource(string inputName)
        {
            lock (_sources)
            {
                // Gives (false, null) when the input has no entry, has a null id, or the provider
                // returns null for the id.
                var source = _sources.TryGetValue(inputName, out var sourceId) && sourceId.HasValue
                    ? _imageSourceProvider.GetImageSourceInfo(sourceId.Value)
                    : null;
                return (source != null, source);
            }
        }

        /// <summary>
        /// Gives each image input that has a source the source's next image, then runs the chain.
        /// </summary>
        public void RunNext()
        {
            var images = new Dictionary<string, object>();
            // ToArray snapshots the image input names before any source is read. An input with no
            // source gets no key, and ToolBlockToolChain.Run then leaves that pin's earlier value
            // in place.
            foreach (var input in ToolChain.Inputs.Where(p => p.Type == ImageTypeName).Select(p => p.Name).ToArray())
            {
                var sourceView = GetSourceView(input);
                if (sourceView != null)
                {
                    images[input] = sourceView.NextImage();
                }
            }

            _currentImages = images;
            ToolChain.Run(images);
        }

        /// <summary>
        /// Runs the chain again with the images of the last run.
        /// </summary>
        public void Rerun()
        {
            ToolChain.Run(_currentImages);
        }

        public void StartContinuous()
        {
            if (IsRunningContinuously)
            {
                return;
            }

            // The flag is set before the event and before the task starts, so a second call made
            // right away returns early.
            IsRunningContinuously = true;
            ContinuousStarting?.Invoke(this, EventArgs.Empty);
            // The local copy keeps this loop bound to its own token source even if a later start
            // replaces the field.
            var cancellation = _continuousCancellation = new CancellationTokenSource();
            _continuousRun = Task.Run(() =>
            {
                try
                {
                    // Cancellation is checked only between runs, so a run in progress always
                    // finishes. An exception from RunNext ends the loop and faults the task.
                    while (!cancellation.IsCancellationRequested)
                    {
                        RunNext();
                    }
                }
                finally
                {
                    // This runs on the worker thread whether the loop was cancelled or failed, so
                    // ContinuousStopped handlers are called off the caller's thread.
                    IsRunningContinuously = false;
                    ContinuousStopped?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Ends the continuous run; a failure that ended it is thrown here.
        /// </summary>
        public async Task StopContinuous()
        {
            _continuousCancellation?.Cancel();
            var run = _continuousRun;
            // The field is cleared before awaiting, so a second StopContinuous finds no task and
            // returns at once. Awaiting a faulted task rethrows its exception.
            _continuousRun = null;
            if (run != null)
            {
                await run;
            }
        }

        public ToolChainSavedData Save(string workspacePath)
        {
            // The chain is written to disk before the source map is read, so an Export failure
            // throws before any saved data is built.
            ToolChain.Export(Path.Combine(workspacePath, Name + ".vpp"));
            lock (_sources)
            {
                // Every entry, null ids included, becomes an ImageSourceSavedData; for example, an
                // "InputImage" entry with id g is saved with SourceId = g.
                return new ToolChainSavedData
                {
                    Id = Id.ToString(),
                    Name = Name,
                    ToolChainType = ToolChain.ToolChainType,
                    FilmstripSource = FilmstripSource?.Name,
                    Sources = _sources.ToDictionary(s => s.Key, s => new ImageSourceSavedData { SourceId = s.Value })
                };
            }
        }

        private IImageSourceAccess GetSourceView(string input)
        {
            lock (_sources)
            {
                if (!_sourceViews.TryGetValue(input, out var sourceView))
                {
                    // TryGetSource takes the same lock again. A C# lock is reentrant on one
                    // thread, so this nested call does not block.
                    var (found, source) = TryGetSource(input);
                    sourceView = found ? _imageSourceProvider.CreateSourceView(source) : null;
                    _sourceViews[input] = sourceView;
                }

                return sourceView;
            }
        }
    }
}
