/*
 * Coordinates a set of workspace services through load, new and save, and keeps a persisted list
 * of recent workspaces, newest first. Load and Save finish by setting WorkspacePath and by moving
 * that path to the front of the recent list, which is then written back to user settings. A
 * subscription copies WorkspacePath into the window title. The constructor restores the list from
 * settings and exposes it read-only through a bound view. Dispose ends both the view binding and
 * the title subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Services;
using QuickBuild.Workspace.Properties;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Workspace.Internal {
    public partial class WorkspaceController : ReactiveObject, IWorkspace {

        const string WorkspaceListKey = "RecentWorkspaces";
        
        readonly ReadOnlyObservableCollection<RecentWorkspaceInfo> _recentlyLoadedView;
        readonly ObservableCollectionExtended<RecentWorkspaceInfo> _recentlyLoaded = new ObservableCollectionExtended<RecentWorkspaceInfo>();
        readonly CompositeDisposable _disposables = new CompositeDisposable();

        readonly ISettingsService _settingsService;

        readonly IEnumerable<IWorkspaceService> _workspaceServices;
        readonly IApplicationUI _appUi;

        public WorkspaceController(IEnumerable<IWorkspaceService> workspaceServices, ISettingsService settingsService, IApplicationUI appUi) {
            _workspaceServices = workspaceServices;
            _settingsService = settingsService;
            _appUi = appUi;

            // Load the user settings
            //
            _recentlyLoaded.ToObservableChangeSet().Bind(out _recentlyLoadedView, 25).Subscribe().DisposeWith(_disposables);
            // If no list is stored, the recent list starts empty.
            var list = settingsService.RestoreUserSetting<RecentWorkspaceInfo[]>(WorkspaceListKey);
            if (list != null) {
                _recentlyLoaded.AddRange(list);
            }

            // Listen to changes in the workspace path to update the title bar in the main window
            //
            this.WhenValueChanged(x => x.WorkspacePath).Subscribe(x => _appUi.Title = x).DisposeWith(_disposables);
            // This runs after the subscription, so at startup the title is set to the empty path.
            WorkspacePath = string.Empty;
        }

        public ReadOnlyObservableCollection<RecentWorkspaceInfo> RecentWorkspaces => _recentlyLoadedView;

        [Reactive]
        public partial string WorkspacePath { get; private set; }

        /// <summary>
        /// Every service is asked before any of them loads. The first refusal shows an error and
        /// returns, with nothing loaded and the path unchanged. Otherwise the services load one
        /// after another, in enumeration order.
        /// </summary>
        public async Task Load(string workspacePath) {
            bool canLoad = true;
            foreach (var ws in _workspaceServices) {
                canLoad &= ws.CanLoad(workspacePath);
                if (!canLoad) {
                    _appUi.Dialogs.ShowErrorMessage(Resources.FailedToLoadWorkspaceMessage);
                    return;
                }
            }

            foreach (var ws in _workspaceServices) {
                await ws.Load(workspacePath);
            }

            WorkspacePath = workspacePath;
            UpdateWorkspaceList(workspacePath);
        }

        public void New() {
            foreach (var ws in _workspaceServices) {
                ws.New();
            }
            WorkspacePath = string.Empty;
        }

        public void Save(string workspacePath, bool deleteFiles = false) {
            // Clean out the workspace directory if they specify it
            //
            if (Directory.Exists(workspacePath) & deleteFiles) {
                foreach (var file in Directory.GetFiles(workspacePath)) {
                    try {
                        File.Delete(file);
                    }
                    catch {
                    }
                }
            }
            else if(!Directory.Exists(workspacePath)) {
                Directory.CreateDirectory(workspacePath);
            }
            // Services save in enumeration order before the path is recorded.
            foreach (var ws in _workspaceServices) {
                ws.Save(workspacePath);
            }
            WorkspacePath = workspacePath;
            UpdateWorkspaceList(workspacePath);
        }

        void UpdateWorkspaceList(string workspacePath) {
            const int max = 10;

            // If we've already been loaded, update it
            var existing = _recentlyLoaded.FirstOrDefault(x => string.Equals(workspacePath, x.WorkspacePath, StringComparison.OrdinalIgnoreCase));
            if (existing != null) {
                _recentlyLoaded.Remove(existing);
            }

            // Put it back at the front of the list
            _recentlyLoaded.Insert(0, new RecentWorkspaceInfo {
                WorkspacePath = workspacePath,
                LastAccessTime = DateTime.Now
            });

            // Trim the list
            if (_recentlyLoaded.Count > max) {
                _recentlyLoaded.RemoveAt(max);
            }

            // Write the settings
            _settingsService.StoreUserSetting(WorkspaceListKey, _recentlyLoaded.ToArray());
        }

        public void RemoveRecent(string workspacePath) {
            // An unknown path is ignored, and settings are written only when an entry is actually
            // removed.
            var found = _recentlyLoaded.FirstOrDefault(x => string.Equals(workspacePath, x.WorkspacePath, StringComparison.OrdinalIgnoreCase));
            if(found != null) {
                _recentlyLoaded.Remove(found);
                _settingsService.StoreUserSetting(WorkspaceListKey, _recentlyLoaded.ToArray());
            }
        }

        public void Dispose() => _disposables.Dispose();
    }
}
