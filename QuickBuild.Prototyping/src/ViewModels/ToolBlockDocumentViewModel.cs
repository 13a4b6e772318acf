/*
 * Wires a tool chain controller to its document. The title follows the chain's name, and the run
 * commands run the chain and show failures in a message box. The filmstrip subject is fed from the
 * inputs whose source is an image database. UpdateFilmstrip rebuilds the filmstrip sources
 * whenever an input's source changes or a different filmstrip input is chosen. Disposal starts
 * stopping a continuous run before the subscriptions and owned objects are released.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Cognex.Desktop.Tools.Docking;
using Cognex.Filmstrip;
using Cognex.Vision.Framework;
using Cognex.VisionPro.Implementation.Internal;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Prototyping.Properties;
using QuickBuild.Prototyping.ViewModels.Filmstrip;
using QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb;
using QuickBuild.Services;
using QuickBuild.Services.Utils;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    /// <summary>
    /// The document of a tool chain: its tool block in the editor, an image source per image
    /// input, the run commands, and a filmstrip of the chosen input's database whose frames are
    /// replayed through the tool block.
    /// </summary>
    public class ToolBlockDocumentViewModel : DocumentViewModel, ISubToolBlockDocumentViewModel
    {
        private readonly IToolChainController _toolChainController;
        private readonly IImageDbService _imageDbService;
        private readonly IApplicationUI _appUI;
        private readonly IScheduler _scheduler;
        private readonly ToolBlockFilmstripSubject _filmstripSubject;
        /// <summary>
        /// Owns the subscriptions and child objects, and is disposed last in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ToolBlockDocumentViewModel(IToolChainController toolChainController, IImageSourceProvider imageSourceProvider,
            IImageDbService imageDbService, IApplicationUI appUI, IScheduler scheduler) : base(toolChainController)
        {
            _toolChainController = toolChainController;
            _imageDbService = imageDbService;
            _appUI = appUI;
            _scheduler = scheduler;
            ContentId = toolChainController.Id.ToString();
            IconSource = ImageLoader.LoadImage("CogToolBlock.ico");
            // Title and tooltip both follow the chain's name, starting with its value at
            // subscription.
            toolChainController.WhenPropertyChanged(x => x.Name).Subscribe(x => Title = ToolTip = x.Value).DisposeWith(_disposables);

            AvailableSources = imageSourceProvider.AvailableSources;
            InputConfig = new ToolBlockInputConfigViewModel(toolChainController, imageSourceProvider).DisposeWith(_disposables);

            // RunNext goes to the thread pool so that a single run does not block the UI thread.
            var run = ReactiveCommand.CreateFromTask(() => Task.Run(toolChainController.RunNext));
            var startContinuous = ReactiveCommand.Create(toolChainController.StartContinuous);
            // Stop catches its own errors, because nothing subscribes to its ThrownExceptions.
            var stopContinuous = ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    await toolChainController.StopContinuous();
                }
                catch (Exception e)
                {
                    ShowRunError(e);
                }
            });
            // Shows failures of run and start in a message box rather than leaving them to
            // ReactiveUI's default exception handler.
            run.ThrownExceptions.Subscribe(ShowRunError).DisposeWith(_disposables);
            startContinuous.ThrownExceptions.Subscribe(ShowRunError).DisposeWith(_disposables);
            RunCommands = new RunCommandsViewModel(run, startContinuous, stopContinuous, toolChainController).DisposeWith(_disposables);

            // The subject starts with no sources; assigning FilmstripSource below gives it its
            // first ones.
            _filmstripSubject = new ToolBlockFilmstripSubject(new ToolReplayer(ToolBlock)).DisposeWith(_disposables);
            Controller = new Cognex.Filmstrip.Controller(new ImageDbFilmstripFactory()) { Subject = _filmstripSubject }.DisposeWith(_disposables);
            // Falls back to the first input when the stored source's name matches none, and to
            // null when there are no inputs. The assignment runs UpdateFilmstrip.
            FilmstripSource = InputConfig.Inputs.FirstOrDefault(i => i.Name == toolChainController.FilmstripSource?.Name)
                              ?? InputConfig.Inputs.FirstOrDefault();
            // false skips the initial value, since the FilmstripSource assignment above already
            // built the filmstrip. Any later change of an input's SourceInfo rebuilds it.
            InputConfig.Inputs.ToObservableChangeSet()
                .WhenPropertyChanged(x => x.SourceInfo, false)
                .Subscribe(_ => UpdateFilmstrip())
                .DisposeWith(_disposables);
        }

        public event EventHandler Disposing;

        public ToolBlock ToolBlock => _toolChainController.ToolChain.ToolBlock;
        public ReadOnlyObservableCollection<ImageSourceInfo> AvailableSources { get; }
        public ToolBlockInputConfigViewModel InputConfig { get; }
        public RunCommandsViewModel RunCommands { get; }
        public Cognex.Filmstrip.Controller Controller { get; }
        public IViewModelFactory ViewModelFactory { get; } = new ImageDbViewModelFactory();

        /// <summary>
        /// The input whose database the filmstrip shows.
        /// </summary>
        public ToolBlockInputConfig FilmstripSource
        {
            get => _toolChainController.FilmstripSource;
            set
            {
                // Stored on the controller first, because UpdateFilmstrip reads FilmstripSource
                // back from it.
                _toolChainController.FilmstripSource = value;
                UpdateFilmstrip();
                this.RaisePropertyChanged();
            }
        }

        public void OnOpenTool(object sender, OpenToolEventArgs e)
        {
            // Only nested tool blocks open here as documents; for other tools Handled stays unset.
            if (e.Tool is ToolBlock toolBlock)
            {
                _appUI.Documents.AddDocument(new SubToolBlockDocumentViewModel(_appUI, toolBlock, _toolChainController, _scheduler));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closing the document stops the chain's continuous run, so no loop keeps going with no
        /// Stop button left to press.
        /// </summary>
        public override void Dispose()
        {
            Disposing?.Invoke(this, EventArgs.Empty);
            // Executed through ICommand, which does not wait for the stop to finish. Stop errors
            // are shown by the command itself.
            RunCommands.StopContinuousCommand.Execute(null);
            base.Dispose();
            // Runs last, so the run commands still exist while the stop executes.
            _disposables.Dispose();
        }

        private void UpdateFilmstrip()
        {
            // Pairs each input whose source is an image database with the open database of the
            // same id. Inputs whose database is not open are left out.
            var databaseInputs = InputConfig.Inputs
                .Where(i => i.SourceInfo?.SourceType == ImageSourceType.ImageDatabase)
                .Select(i => (i, _imageDbService.Databases.FirstOrDefault(d => d.Id == i.SourceId)))
                .Where(i => i.Item2 != null)
                .ToArray();
            // Takes the database paired with the chosen input. When the chosen input is not among
            // the pairs, the default tuple gives a null source.
            var source = databaseInputs.FirstOrDefault(i => i.Item1 == FilmstripSource).Item2;
            // A new input source set is built each time, and the subject disposes the previous
            // one.
            _filmstripSubject.SetSources(source, new MultiImageDbFilmstripSource(databaseInputs));
        }

        private void ShowRunError(Exception exception)
        {
            _appUI.Dialogs.ShowMessageBox(string.Format(Resources.ToolBlockDocumentRunError, exception.Message), Resources.ToolBlockDocumentErrorCaption);
        }
    }
}
