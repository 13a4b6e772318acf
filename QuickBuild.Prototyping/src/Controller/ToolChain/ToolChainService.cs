/*
 * Keeps the workspace's tool chain controllers in a SourceList bound to the read-only ToolChains
 * collection. Add, Open and Remove change that list. Save writes one record per controller to
 * ToolChains.json in the workspace folder. Load reads the records back and rebuilds each chain
 * from the workspace file named after it with a .vpp extension. "ToolBlock" is the only type that
 * can be created or loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Text.Json;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Properties;
using QuickBuild.Services;
using ReactiveUI;

namespace QuickBuild.Prototyping.Controller.ToolChain
{
    public class ToolChainService : ReactiveObject, IToolChainService, IWorkspaceService
    {
        private readonly ReadOnlyObservableCollection<IToolChainController> _toolChainControllers;

        private readonly IImageSourceProvider _imageSourceProvider;
        private readonly IApplicationUI _appUi;
        private const string _toolchainsJsonName = "ToolChains.json";

        public ToolChainService(IImageSourceProvider imageSourceProvider, IApplicationUI appUi)
        {
            // Field initializers run before the constructor body, so _tcControllers and
            // _disposables already exist here even though they are declared below.
            _disposables.Add(_tcControllers.Connect().Bind(out _toolChainControllers).Subscribe());
            _imageSourceProvider = imageSourceProvider;
            _appUi = appUi;
            SupportedTypes = new[] { new ToolChainType(Resources.ToolBlockType, "ToolBlock") };
        }

        private readonly SourceList<IToolChainController> _tcControllers = new SourceList<IToolChainController>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private string GetConfigPath(string workspacePath) => Path.Combine(workspacePath, _toolchainsJsonName);

        public ReadOnlyObservableCollection<IToolChainController> ToolChains => _toolChainControllers;

        public ToolChainType[] SupportedTypes { get; }

        /// <summary>
        /// An unknown type throws ArgumentException. A valid one gets a new Guid and no filmstrip
        /// source.
        /// </summary>
        public void Add(string name, string toolChainType)
        {
            if (SupportedTypes.All(t => t.Type != toolChainType))
            {
                throw new ArgumentException(Resources.ToolChainServiceAddInvalidTypeMessage);
            }

            if (toolChainType == "ToolBlock")
            {
                _tcControllers.Add(new ToolChainController(this, new ToolBlockToolChain(), name, Guid.NewGuid(), _imageSourceProvider, null));
            }
        }

        /// <summary>
        /// LoadToolChain throws for types other than ToolBlock. Unlike during Load, that exception
        /// is not caught here.
        /// </summary>
        public void Open(string name, string toolChainType, string filename)
        {
            var toolChain = LoadToolChain(toolChainType, filename);
            _tcControllers.Add(new ToolChainController(this, toolChain, name, Guid.NewGuid(), _imageSourceProvider, null));
        }

        public void Remove(Guid id)
        {
            // Copying to an array first keeps the loop valid while removing. Every controller with
            // the id is removed, and none if nothing matches.
            foreach (var item in _tcControllers.Items.ToArray().Where(i => i.Id == id))
            {
                _tcControllers.Remove(item);
            }
        }

        public void New()
        {
            _tcControllers.Clear();
        }

        public bool CanLoad(string workspacePath)
        {
            var configPath = GetConfigPath(workspacePath);

            return File.Exists(configPath);
        }

        /// <summary>
        /// This runs synchronously despite returning a Task. A missing file leaves the current
        /// chains untouched. Deserializing happens before New clears the list, so malformed JSON
        /// throws and keeps the existing chains.
        /// </summary>
        public Task Load(string workspacePath)
        {
            var configPath = GetConfigPath(workspacePath);

            if (!File.Exists(configPath))
            {
                return Task.CompletedTask;
            }

            var configData = JsonSerializer.Deserialize<ToolChainSavedData[]>(File.ReadAllText(configPath));
            New();

            foreach (var item in configData)
            {
                LoadFromConfig(workspacePath, item);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Any failure for one record, such as a missing .vpp file, a bad Id string or an unknown
        /// type, shows an error dialog and skips only that chain. The controller is added only
        /// after all its image sources are set.
        /// </summary>
        private void LoadFromConfig(string workspacePath, ToolChainSavedData config)
        {
            try
            {
                // The chain file name comes straight from the saved name, so the name must be
                // usable as a file name.
                var toolChainFilename = Path.Combine(workspacePath, config.Name + ".vpp");
                var toolChain = new ToolChainController(this, LoadToolChain(config.ToolChainType, toolChainFilename), config.Name,
                    new Guid(config.Id), _imageSourceProvider, config.FilmstripSource);

                foreach (var (inputFrame, sourceData) in config.Sources)
                {
                    toolChain.SetImageSource(inputFrame, sourceData.SourceId);
                }

                _tcControllers.Add(toolChain);
            }
            catch (Exception ex)
            {
                _appUi.Dialogs.ShowErrorMessage(ex.Message);
            }
        }

        private IToolChain LoadToolChain(string toolChainType, string filename)
        {
            if (toolChainType == "ToolBlock")
            {
                return new ToolBlockToolChain(filename);
            }

            throw new NotImplementedException(Resources.ToolChainServiceLoadErrorMessage);
        }

        public void Save(string workspacePath)
        {
            // Records follow the order of ToolChains, and each controller builds its own record.
            var records = _toolChainControllers.Select(x => x.Save(workspacePath)).ToArray();
            var saveData = JsonSerializer.Serialize(records, new JsonSerializerOptions() { WriteIndented = true });
            var configPath = GetConfigPath(workspacePath);
            // Overwrites any existing ToolChains.json.
            File.WriteAllText(configPath, saveData);
        }

        public void Dispose() => _disposables.Dispose();
    }
}
