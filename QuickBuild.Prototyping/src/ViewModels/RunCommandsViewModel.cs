/*
 * Decides which one of three run buttons is visible: run once, start continuous, or stop
 * continuous. The caller supplies the three commands. The constructor listens to start results,
 * start failures and stop results, then builds a two-entry Commands list and selects Run. Choosing
 * an entry and the outcome of each command both feed the same three visibility properties, so only
 * one button shows at a time.
 */
using System; 
using System.Reactive; 
using System.Reactive.Disposables; 
using System.Windows; 
using System.Windows.Input; 
using QuickBuild.Prototyping.Controller.ToolChain; 
using QuickBuild.Prototyping.Properties; 
using QuickBuild.Services.Utils; 
using ReactiveUI; 
using ReactiveUI.SourceGenerators; 
namespace QuickBuild.Prototyping.ViewModels {
    public partial class RunCommandsViewModel : ReactiveObject, IDisposable {
        /// <summary>
        /// Holds the command subscriptions so that Dispose can detach them together.
        /// </summary>
        CompositeDisposable _disposables = new CompositeDisposable();
        RunCommandModel _selectedCommand;
        public RunCommandsViewModel(ReactiveCommand<Unit, Unit> run, ReactiveCommand<Unit, Unit> startContinuous, ReactiveCommand<Unit, Unit> stopContinuous, IToolChainController controller) {
            RunCommand = run;
            StartContinuousCommand = startContinuous;
            StopContinuousCommand = stopContinuous;
            // If starting fails, the Start button comes back instead of Stop, so the user can try
            // again.
            startContinuous.ThrownExceptions.Subscribe(_ => StartContinuousError()).DisposeWith(_disposables);
            startContinuous.Subscribe(_ => ContinuousExecuted(true)).DisposeWith(_disposables);
            stopContinuous.Subscribe(_ => ContinuousExecuted(false)).DisposeWith(_disposables);
            Commands = new[] { new RunCommandModel() { Icon = ImageLoader.LoadImage("Run_24x.png"), DisplayText = Resources.RunOnceDisplayText, CommandType = RunCommandType.Run }
            , new RunCommandModel() { Icon = ImageLoader.LoadImage("RunLoop_20x.png"), DisplayText = Resources.RunContinuousDisplayText, CommandType = RunCommandType.Continuous }
            };
            // The subscriptions are made before this line, so the stop execution that selecting
            // Run triggers already updates visibility through ContinuousExecuted.
            SelectedCommand = Commands[0];
        }
        /// <summary>
        /// After a start, only Stop shows. After a stop, the button shown depends on the current
        /// selection: Run for the Run entry, Start for the Continuous entry.
        /// </summary>
        void ContinuousExecuted(bool startExecuted) {
            if(startExecuted) {
                RunCommandVisibility = Visibility.Collapsed;
                StartContinuousCommandVisibility = Visibility.Collapsed;
                StopContinuousCommandVisibility = Visibility.Visible;
            }
            else if(SelectedCommand.CommandType == RunCommandType.Run) {
                RunCommandVisibility = Visibility.Visible;
                StartContinuousCommandVisibility = Visibility.Collapsed;
                StopContinuousCommandVisibility = Visibility.Collapsed;
            }
            else {
                RunCommandVisibility = Visibility.Collapsed;
                StartContinuousCommandVisibility = Visibility.Visible;
                StopContinuousCommandVisibility = Visibility.Collapsed;
            }
        }
        void StartContinuousError() {
            RunCommandVisibility = Visibility.Collapsed;
            StartContinuousCommandVisibility = Visibility.Visible;
            StopContinuousCommandVisibility = Visibility.Collapsed;
        }
        public ICommand RunCommand { get; set; }
        public ICommand StartContinuousCommand { get; set; }
        public ICommand StopContinuousCommand { get; set; }
        public RunCommandModel SelectedCommand {
            get => _selectedCommand;
            // value must not be null, because its CommandType is read right away.
            set {
                // Stored before Stop executes, so ContinuousExecuted, reached through the stop
                // subscription, reads the new selection.
                _selectedCommand = value;
                if(_selectedCommand.CommandType == RunCommandType.Run) {
                    // Switching to Run ends any continuous run first.
                    StopContinuousCommand.Execute(null);
                    RunCommandVisibility = Visibility.Visible;
                    StartContinuousCommandVisibility = Visibility.Collapsed;
                    StopContinuousCommandVisibility = Visibility.Collapsed;
                }
                else {
                    // Choosing Continuous only offers Start; nothing runs until that command
                    // executes.
                    RunCommandVisibility = Visibility.Collapsed;
                    StartContinuousCommandVisibility = Visibility.Visible;
                    StopContinuousCommandVisibility = Visibility.Collapsed;
                }
            }
        }
        [Reactive]
        public partial RunCommandModel[] Commands { get; set; }
        [Reactive]
        public partial Visibility RunCommandVisibility { get; set; }
        [Reactive]
        public partial Visibility StartContinuousCommandVisibility { get; set; }
        [Reactive]
        public partial Visibility StopContinuousCommandVisibility { get; set; }
        public void Dispose() {
            _disposables?.Dispose();
        }
    }
}
