/*
 * Keeps the workspace's cameras in a cache keyed by Id, and saves or restores them as a JSON
 * config plus one serialized FIFO settings file per camera. The cache feeds the read-only
 * CameraInfos collection, which Save reads. Load clears the cache and lists usable GigE frame
 * grabbers. It pairs each grabber with the first saved entry of the same model, then adds every
 * unmatched entry as a disconnected camera. A grabber counts as usable only if it reports at least
 * one video format within two seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Composition;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Cognex.Vision;
using Cognex.Vision.Acquisition;
using Cognex.Vision.Acquisition.GigE;
using DynamicData;
using QuickBuild.Services;

namespace QuickBuild.Prototyping.Services
{
    internal class CamerasService : ICamerasService, IWorkspaceService
    {
        private const string CameraFileNamePrefix = "Camera_";

        private const string ConfigFileName = "Cameras.json";

        private readonly ReadOnlyObservableCollection<ICameraInfo> _cameraInfos;

        /// <summary>
        /// Because the cache is keyed by Id, AddOrUpdate with an Id already present replaces that
        /// camera instead of adding a second one.
        /// </summary>
        private readonly SourceCache<ICameraInfo, Guid> _cameraInfoSourceCache = new SourceCache<ICameraInfo, Guid>(info => info.Id);

        private readonly FrameGrabberGigEReadOnlyCollection _frameGrabbers;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public CamerasService([Import(AllowDefault = true)] IScheduler timerScheduler = null)
        {
            // If enumerating GigE grabbers throws, the field stays null and GetUsableFrameGrabbers
            // then yields an empty sequence.
            try
            {
                _frameGrabbers = new FrameGrabberGigEReadOnlyCollection();
            }
            catch (Exception)
            {
                _frameGrabbers = null;
            }

            // Binds the cache to _cameraInfos, so CameraInfos follows every add, remove and clear
            // until Dispose ends the subscription.
            _cameraInfoSourceCache.Connect().Bind(out _cameraInfos).Subscribe().DisposeWith(_disposables);
        }

        public ReadOnlyObservableCollection<ICameraInfo> CameraInfos => _cameraInfos;

        public void AddCamera(ICameraInfo cameraInfo)
        {
            _cameraInfoSourceCache.AddOrUpdate(cameraInfo);
        }

        public void RemoveCamera(ICameraInfo cameraInfo)
        {
            _cameraInfoSourceCache.Remove(cameraInfo);
        }

        public void UpdateCamera(ICameraInfo cameraInfo)
        {
            // Only the FIFO is copied onto the cached instance; an Id not in the cache is ignored,
            // and the argument's other properties are not applied.
            var result = _cameraInfoSourceCache.Lookup(cameraInfo.Id);
            if (result.HasValue)
            {
                result.Value.AcqFifo = cameraInfo.AcqFifo;
            }
        }

        public Task<IEnumerable<IFrameGrabber>> GetUsableFrameGrabbers()
        {
            // Only Refresh runs on the worker thread. The Where is lazy, so the name filter and
            // the IsUsable probes run when the caller enumerates the result, and again on each
            // enumeration.
            return Task.Run(() =>
            {
                _frameGrabbers?.Refresh();
                // Grabbers whose name contains "Viper" are dropped before probing; the &&
                // short-circuits, so they are never probed.
                return _frameGrabbers?.Where(fg => !fg.Name.Contains("Viper") && IsUsable(fg)) ??
                       Enumerable.Empty<IFrameGrabber>();
            });
        }

        public void New()
        {
            _cameraInfoSourceCache.Clear();
        }

        public bool CanLoad(string workspacePath)
        {
            return File.Exists(GetConfigPath(workspacePath));
        }

        public async Task Load(string workspacePath)
        {
            string configPath = GetConfigPath(workspacePath);
            if (!File.Exists(configPath))
            {
                return;
            }

            // The cache is cleared only after the config file is known to exist, so a missing file
            // leaves the current cameras untouched.
            _cameraInfoSourceCache.Clear();

            // The entries go into a list so that matched ones can be removed, which leaves only
            // unmatched entries for the second loop.
            var savedCameraConfigs = JsonSerializer
                .Deserialize<CameraSavedData[]>(File.ReadAllText(configPath))
                .ToList();

            var frameGrabbers = (await GetUsableFrameGrabbers()).ToArray();

            foreach (var fg in frameGrabbers)
            {
                // If reading the settings file throws, the entry is not removed. The next grabber
                // of that model may then claim it, or the second loop adds it as disconnected.
                try
                {
                    // Matching uses the model name only. With entries A then B of model X, the
                    // first X grabber found takes A, and after A is removed the second takes B.
                    var cameraConfig = savedCameraConfigs.FirstOrDefault(c => c.Model == fg.Name);
                    if (cameraConfig != null)
                    {
                        var acqFifo = (IAcqFifo) Serializer.LoadObjectFromFile(
                            Path.Combine(workspacePath, cameraConfig.Path));
                        // Serial number and interface come from the live grabber and the rest from
                        // the saved entry; connected is true, so IsLoaded is true as well.
                        _cameraInfoSourceCache.AddOrUpdate(new CameraInfo(
                            this,
                            cameraConfig.Id,
                            acqFifo,
                            cameraConfig.Model,
                            cameraConfig.Name,
                            fg.SerialNumber,
                            fg.Interface,
                            true,
                            cameraConfig.FilmstripSource,
                            cameraConfig.Path));

                        // Removing the entry keeps it from being matched again or re-added as
                        // disconnected below.
                        savedCameraConfigs.Remove(cameraConfig);
                    }
                }
                catch
                {
                    // ignored
                }
            }

            // Add unloaded but saved configs
            foreach (var cameraConfig in savedCameraConfigs)
            {
                // Unmatched configs get empty serial and interface and IsConnected false, so
                // IsLoaded is false and CheckDevices skips them. A settings file that is missing
                // or unreadable leaves AcqFifo null, so the camera is kept and saved again.
                IAcqFifo acqFifo = null;
                try
                {
                    acqFifo = (IAcqFifo) Serializer.LoadObjectFromFile(
                        Path.Combine(workspacePath, cameraConfig.Path));
                }
                catch
                {
                    // ignored
                }

                _cameraInfoSourceCache.AddOrUpdate(new CameraInfo(
                    this,
                    cameraConfig.Id,
                    acqFifo,
                    cameraConfig.Model,
                    cameraConfig.Name,
                    "",
                    "",
                    false,
                    cameraConfig.FilmstripSource,
                    cameraConfig.Path));
            }
        }

        internal static bool IsUsable(IFrameGrabber fg)
        {
            // AvailableVideoFormats is read on a separate task, so the caller waits at most two
            // seconds. Reading Result on WhenAny blocks the calling thread for that time.
            var formatTask = Task.Run(() => fg.AvailableVideoFormats);
            var timeout = TimeSpan.FromSeconds(2);

            // True only if the format task wins the race and returns at least one format. If the
            // read itself threw, formatTask.Result rethrows it wrapped in an AggregateException.
            return Task.WhenAny(formatTask, Task.Delay(timeout)).Result == formatTask && formatTask.Result.Any();
        }

        public void Save(string workspacePath)
        {
            // Path uses the same naming rule as the settings files written below, so Load looks
            // for the files under the names they were saved with.
            CameraSavedData CreateCameraConfig(ICameraInfo x)
            {
                return new CameraSavedData
                {
                    Id = x.Id,
                    Name = x.Name,
                    Path = GetAcqFifoSettingsFilename(x),
                    Model = x.Model,
                    FilmstripSource = x.FilmstripSourceId,
                };
            }

            // Every camera is written to the config, including those without a FIFO, so their
            // entries survive a save even though no settings file is written for them.
            var json = JsonSerializer.Serialize(
                CameraInfos.Select(CreateCameraConfig).ToArray(),
                new JsonSerializerOptions {WriteIndented = true});
            File.WriteAllText(GetConfigPath(workspacePath), json);

            // Write AcqFifo settings; a camera loaded without them has none to write
            foreach (var info in CameraInfos.Where(i => i.AcqFifo != null))
            {
                Serializer.SaveObjectToFile(
                    info.AcqFifo,
                    Path.Combine(workspacePath, GetAcqFifoSettingsFilename(info)));
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        private static string GetConfigPath(string workspacePath)
        {
            return Path.Combine(workspacePath, ConfigFileName);
        }

        private static string GetAcqFifoSettingsFilename(ICameraInfo info)
        {
            // Reuses the file name loaded from the config when there is one; otherwise builds
            // "Camera_" followed by the grabber's UniqueID. That second branch needs AcqFifo and
            // its FrameGrabber to be set.
            return string.IsNullOrEmpty(info.SavedFileName)
                       ? CameraFileNamePrefix + info.AcqFifo.FrameGrabber.UniqueID
                       : info.SavedFileName;
        }

        private async Task CheckDevices()
        {
            // Only loaded cameras are checked, keyed by their grabber's UniqueID. A camera without
            // one gets a fresh random key that matches no grabber, so it is marked disconnected.
            // Two cameras with the same UniqueID make ToDictionary throw.
            var cameraInfos = _cameraInfoSourceCache.KeyValues
                                       .Where(ci => ci.Value.IsLoaded)
                                       .ToDictionary(
                                           kv => kv.Value.AcqFifo?.FrameGrabber?.UniqueID ?? Guid.NewGuid().ToString(),
                                           kv => kv.Value);

            var frameGrabbers = (await GetUsableFrameGrabbers()).ToDictionary(fg => fg.UniqueID, fg => fg);

            // Keys missing from the current grabber set become disconnected and keys present
            // become connected; grabbers with no matching camera are ignored.
            IEnumerable<string> disconnected = cameraInfos.Keys.Except(frameGrabbers.Keys);
            IEnumerable<string> connected = cameraInfos.Keys.Intersect(frameGrabbers.Keys);

            foreach (var id in disconnected)
            {
                cameraInfos[id].IsConnected = false;
            }

            foreach (var id in connected)
            {
                cameraInfos[id].IsConnected = true;
            }
        }
    }
}
