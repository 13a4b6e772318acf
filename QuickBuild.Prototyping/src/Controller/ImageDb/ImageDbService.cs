/*
 * Keeps the workspace's open image databases as one ImageDbController each, in a DynamicData cache
 * keyed by controller Id and bound to a read-only collection. OpenDatabase builds its controllers
 * through the injected factory. Load instead rebuilds them from ImageDB.json in the workspace
 * folder, reusing the saved names and Ids. Save writes that file, New closes and clears every
 * database, and Dispose closes them all and ends the binding.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Text.Json;
using System.Threading.Tasks;
using Cognex.Filmstrip.Utils;
using Cognex.Vision.ImageFile;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Prototyping.Services.ImageDb.Cdb;
using QuickBuild.Prototyping.Services.ImageDb.ImageFolder;
using QuickBuild.Services;
using ReactiveUI;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public class ImageDbService : ReactiveObject, IImageDbService, IWorkspaceService
    {
        private const string _imagedbJsonName = "ImageDB.json";
        private readonly IImageDbFactory _imageDbFactory;
        /// <summary>
        /// The cache is keyed by Id, so AddOrUpdate with an Id that is already present replaces
        /// that entry.
        /// </summary>
        private readonly SourceCache<IImageDbController, Guid> _dbControllers =
            new SourceCache<IImageDbController, Guid>(c => c.Id);
        private readonly ReadOnlyObservableCollection<IImageDbController> _controllersView;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ImageDbService(IImageDbFactory imageDbFactory)
        {
            _imageDbFactory = imageDbFactory;
            // Keeps Databases in step with the cache. The subscription lasts until Dispose.
            _dbControllers.Connect()
                .Bind(out _controllersView)
                .Subscribe()
                .DisposeWith(_disposables);
        }

        public void NewDatabase(ImageDbInfo dbInfo)
        {
            throw new NotImplementedException("This method is not implemented, yet!");
        }

        public void OpenDatabase(string databasePath)
        {
            // Skips a path that is already open, either by a case-insensitive match or by matching
            // an open path that ends in a backslash. For example, with D:\imgs\ open, D:\imgs is
            // skipped.
            if (_dbControllers.Items.Any(x => x.Path.Equals(databasePath, StringComparison.InvariantCultureIgnoreCase)) ||
                _dbControllers.Items.Any(x => x.Path.Equals(databasePath + "\\")))
            {
                return;
            }

            // With ImageDbFactory, a missing or unsupported path throws here, so nothing is added
            // to the cache.
            var db = _imageDbFactory.GetImageDb(databasePath);

            var dbController = new ImageDbController(this, db);
            _dbControllers.AddOrUpdate(dbController);
        }

        public void RemoveDatabase(string databasePath)
        {
            // Every controller whose path matches case-insensitively is closed and then removed.
            var dbControllers = _dbControllers.Items.Where(x =>
                string.Equals(x.Path, databasePath, StringComparison.InvariantCultureIgnoreCase));

            dbControllers.ForEach(i=>i.Close());
            _dbControllers.Remove(dbControllers);
        }

        public ReadOnlyObservableCollection<IImageDbController> Databases => _controllersView;

        public void Save(string workspacePath)
        {
            ImageDbSavedData CreateSavedData(IImageDbController x)
            {
                return new ImageDbSavedData
                {
                    Id = x.Id.ToString(),
                    DatabasePath = x.Path,
                    Name = x.Name,
                };
            }

            var filename = GetConfigPath(workspacePath);
            // Each open database becomes one entry holding its Id, path and name, written as
            // indented JSON.
            var toSave = Databases
                .Select(CreateSavedData)
                .ToArray();
            var serializerOptions = new JsonSerializerOptions {WriteIndented = true};

            var jsonString = JsonSerializer.Serialize(toSave, serializerOptions);
            File.WriteAllText(filename, jsonString);
        }

        public void New()
        {
            // Each database is closed before its controller is dropped.
            _dbControllers.Items.ForEach(i=>i.Close());
            _dbControllers.Clear();
        }

        public bool CanLoad(string workspacePath)
        {
            return File.Exists(GetConfigPath(workspacePath));
        }

        public Task Load(string workspacePath)
        {
            var configPath = GetConfigPath(workspacePath);
            if (!File.Exists(configPath))
            {
                return Task.CompletedTask;
            }

            var jsonString = File.ReadAllText(configPath);
            var savedData = JsonSerializer.Deserialize<ImageDbSavedData[]>(jsonString);
            // Existing databases are closed and cleared only after the file has been read and
            // parsed.
            New();
            foreach (var data in savedData)
            {
                // Uses the saved-data overload, which keeps the saved Id and name and goes through
                // neither the duplicate check nor the factory.
                OpenDatabase(data);
            }
            return Task.CompletedTask;
        }

        private string GetConfigPath(string workspacePath)
        {
            return Path.Combine(workspacePath, _imagedbJsonName);
        }

        private void OpenDatabase(ImageDbSavedData savedData)
        {
            var db = GetImageDb(savedData.DatabasePath);
            var dbController = new ImageDbController(this, db, savedData.Name, new Guid(savedData.Id));
            _dbControllers.AddOrUpdate(dbController);
        }

        private IImageDb GetImageDb(string databasePath)
        {
            // Picks the type from the path alone. A trailing backslash or an existing directory
            // means a folder, .IDB or .CDB means a database opened in Append mode, and any other
            // path becomes a single image file, without checking that the file exists.
            if (databasePath.EndsWith("\\") || Directory.Exists(databasePath))
            {
                return new ImageFolderDb(databasePath);
            }

            if (Path.GetExtension(databasePath).ToUpper() == ".IDB" || Path.GetExtension(databasePath).ToUpper() == ".CDB")
            {
                return new CdbImageDb(databasePath, ImageFileModeConstants.Append);
            }

            return new SingleImageFile(databasePath);
        }

        public void Dispose()
        {
            // Closes every database, then disposes the cache binding.
            _dbControllers.Items.ForEach(i=>i.Close());
            _disposables.Dispose();
        }
    }
}
