/*
 * Checks WorkspaceController against two recording services that both append to one shared call
 * log, a test settings store and a test UI whose title is read back. The tests cover Save, New,
 * Load and RemoveRecent. Call order is asserted from the log, and the recent-workspace list is
 * read back from the controller. Several tests build a second controller over the same settings
 * object, which shows that the recent list was persisted rather than held only in memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuickBuild.Services;
using QuickBuild.Workspace;
using QuickBuild.Workspace.Internal;
using Xunit;

namespace QuickBuild.Tests.Workspace
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so every test starts
    /// with a fresh temp folder, call log and settings.
    /// </summary>
    public class WorkspaceControllerTests : System.IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();
        /// <summary>
        /// Both services write to this one list, so its order shows how the controller sequences
        /// calls across services.
        /// </summary>
        private readonly List<string> _calls = new List<string>();
        private readonly TestApplicationUI _appUi = new TestApplicationUI();
        private readonly TestSettingsService _settings = new TestSettingsService();

        public void Dispose() => _folder.Dispose();

        private class RecordingService : IWorkspaceService
        {
            private readonly string _name;
            private readonly List<string> _calls;

            public RecordingService(string name, List<string> calls)
            {
                _name = name;
                _calls = calls;
            }

            public void New() => _calls.Add($"{_name}.New");
            /// <summary>
            /// Reports loadable only for an existing directory. The Load test passes the temp
            /// folder itself, which exists.
            /// </summary>
            public bool CanLoad(string workspacePath) => Directory.Exists(workspacePath);
            public Task Load(string workspacePath)
            {
                _calls.Add($"{_name}.Load {workspacePath}");
                return Task.CompletedTask;
            }
            public void Save(string workspacePath) => _calls.Add($"{_name}.Save {workspacePath}");
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Cameras comes before ImageDb here, and every expected call sequence depends on this
        /// array order.
        /// </summary>
        private WorkspaceController CreateController() =>
            new WorkspaceController(new[] { new RecordingService("Cameras", _calls), new RecordingService("ImageDb", _calls) }, _settings, _appUi);

        /// <summary>
        /// Reduces the recent list to its paths so the assertions can compare them newest first.
        /// </summary>
        private static string[] Recent(IWorkspace workspace) => workspace.RecentWorkspaces.Select(r => r.WorkspacePath).ToArray();

        [Fact]
        public void SaveCallsEveryServiceAndPutsThePathFirstInTheRecentListAndTheTitle()
        {
            var controller = CreateController();
            var older = _folder.File("older");
            controller.Save(older);
            var path = _folder.File("workspace");

            controller.Save(path);

            // The test never creates this folder, so its existence shows that Save created it.
            Assert.True(Directory.Exists(path));
            Assert.Equal(new[] { $"Cameras.Save {older}", $"ImageDb.Save {older}", $"Cameras.Save {path}", $"ImageDb.Save {path}" }, _calls);
            Assert.Equal(path, controller.WorkspacePath);
            Assert.Equal(path, _appUi.Title);
            Assert.Equal(new[] { path, older }, Recent(controller));
            // A new controller over the same settings sees the same list, so Save stored it in
            // settings.
            Assert.Equal(new[] { path, older }, Recent(CreateController()));
        }

        [Fact]
        public void SaveWithDeleteFilesEmptiesTheFolderFirst()
        {
            var controller = CreateController();
            var kept = _folder.File("kept.txt");
            File.WriteAllText(kept, "");
            // A plain save leaves existing files in place, which the next assertion confirms
            // before the deleting save runs.
            controller.Save(_folder.Path);
            Assert.True(File.Exists(kept));

            controller.Save(_folder.Path, true);

            Assert.False(File.Exists(kept));
        }

        [Fact]
        public void SavingAPathAgainInOtherLetterCaseKeepsOneEntry()
        {
            var controller = CreateController();
            var path = _folder.File("Workspace");
            controller.Save(path);
            controller.Save(_folder.File("other"));

            controller.Save(path.ToUpperInvariant());

            // Only one entry remains for the two spellings, and it takes the letter case of the
            // latest save, moved back to the front.
            Assert.Equal(new[] { path.ToUpperInvariant(), _folder.File("other") }, Recent(controller));
        }

        [Fact]
        public void RecentListKeepsTheTenNewestPaths()
        {
            var controller = CreateController();
            // Eleven paths, w0 to w10. After all are saved, w0 is dropped and the list runs from
            // w10 down to w1.
            var paths = Enumerable.Range(0, 11).Select(i => _folder.File($"w{i}")).ToArray();

            foreach (var path in paths)
            {
                controller.Save(path);
            }

            Assert.Equal(paths.Skip(1).Reverse(), Recent(controller));
        }

        [Fact]
        public void RemoveRecentStoresTheListWithoutThePath()
        {
            var controller = CreateController();
            controller.Save(_folder.File("a"));
            controller.Save(_folder.File("b"));

            // The path is removed even though it is given as "A" while "a" was saved, so removal
            // also ignores letter case.
            controller.RemoveRecent(_folder.File("A"));

            Assert.Equal(new[] { _folder.File("b") }, Recent(controller));
            Assert.Equal(new[] { _folder.File("b") }, Recent(CreateController()));
        }

        [Fact]
        public void NewResetsEveryServiceAndTheTitle()
        {
            var controller = CreateController();
            controller.Save(_folder.Path);
            _calls.Clear();

            controller.New();

            Assert.Equal(new[] { "Cameras.New", "ImageDb.New" }, _calls);
            Assert.Equal(string.Empty, controller.WorkspacePath);
            Assert.Equal(string.Empty, _appUi.Title);
            // New clears the current path and title, but the one saved path stays in the recent
            // list.
            Assert.Single(controller.RecentWorkspaces);
        }

        [Fact]
        public async Task LoadLoadsEveryServiceInOrderAndRecordsThePath()
        {
            var controller = CreateController();

            await controller.Load(_folder.Path);

            // Exactly one Load per service is expected, with no New or Save calls before them.
            Assert.Equal(new[] { $"Cameras.Load {_folder.Path}", $"ImageDb.Load {_folder.Path}" }, _calls);
            Assert.Equal(_folder.Path, _appUi.Title);
            Assert.Equal(new[] { _folder.Path }, Recent(controller));
        }
    }
}
