/*
 * Backs a dialog that shows the live on/off state of each discrete input and output line reported
 * by the comms service. The constructor limits the dialog to an OK button, reads the banks once,
 * then polls every 100 ms on the given scheduler, which defaults to the current dispatcher. Each
 * poll builds fresh DioStatus lists and sets the bank visibility flags, so bound views refresh
 * when a list is replaced rather than when items change. Disposing stops the polling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cognex.Vision.Comm;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Services;
using QuickBuild.Services.Dialog;
using ReactiveUI.SourceGenerators;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace QuickBuild.Prototyping.ViewModels
{
    public partial class DioStatusViewModel : DialogViewModelBase, IDisposable
    {
        private ICommsService _commsService;
        /// <summary>
        /// Holds the polling subscription; Dispose releases it, and until then the timer keeps
        /// calling UpdateIoStatus.
        /// </summary>
        private  CompositeDisposable _disposables = new CompositeDisposable();
        private IScheduler _scheduler;
        
        public DioStatusViewModel(ICommsService commsService, IScheduler scheduler = null)
        {
            // A scheduler passed in replaces the dispatcher for the polling callbacks, so property
            // updates run wherever that scheduler runs them.
            _scheduler = scheduler ?? DispatcherScheduler.Current;
            _commsService = commsService;
            InputBankVisible = false;
            OutputBankVisible = false;
            InputBankStates = new List<DioStatus>();
            OutputBankStates = new List<DioStatus>();
            IsCancelActionEnabled = false;
            IsCancelActionVisible = false;
            IsOptionalActionEnabled = false;
            IsOptionalActionVisible = false;
            OkActionMessage = Properties.Resources.DioStatusWindowOkButtonText;
            
            WindowTitle = Properties.Resources.DioStatusWindowTitle;
            
            // The first read happens here so the dialog has data before the first 100 ms tick
            // arrives.
            UpdateIoStatus();
            
            // Interval ticks on a timer thread; ObserveOn moves each update onto _scheduler before
            // any property changes.
            Observable.Interval(TimeSpan.FromMilliseconds(100))
                .ObserveOn(_scheduler)
                .Subscribe(x => { UpdateIoStatus();}).DisposeWith(_disposables);

        }

        /// <summary>
        /// Update the Input and Output banks if they are available
        /// </summary>
        private void UpdateIoStatus()
        {
            // When the comm card or DIO is unavailable nothing is touched, so the lists and
            // visibility flags keep their last values.
            if (!IsDioAvailable) return;

            // Check the state of the input bank
            bool inputBankActive = _commsService.DiscreteIo?.IsBankSupported(DioBankConstants.Inputs) == true &&
                               _commsService.DiscreteIo.IsInputBank(DioBankConstants.Inputs) &&
                               _commsService.DiscreteIo.GetNumLines(DioBankConstants.Inputs) > 0;
            // A bank counts only if DiscreteIo exists, the bank is supported, it is an input bank
            // and it has at least one line; comparing the null-conditional result with true makes
            // a missing DiscreteIo give false.
            if (inputBankActive)
            {
                int lines = _commsService.DiscreteIo.GetNumLines(DioBankConstants.Inputs);
                var bits = new BitArray(BitConverter.GetBytes(_commsService.DiscreteIo.ReadLines(DioBankConstants.Inputs)));
                var list = new List<DioStatus>();
                for (int i = 0; i < lines; i++)
                {
                    list.Add(new DioStatus(string.Format(Properties.Resources.DioStatusWindowInputName,i), bits.Get(i)));
                }
                // A new list is assigned on every poll so the reactive property raises a change;
                // the visible flag is set here but never cleared.
                InputBankStates = list;
                InputBankVisible = true;
            }
            
            // Check the state of the output bank
            bool outputBankActive = _commsService.DiscreteIo?.IsBankSupported(DioBankConstants.Outputs) == true &&
                                  _commsService.DiscreteIo.IsOutputBank(DioBankConstants.Outputs) &&
                                  _commsService.DiscreteIo.GetNumLines(DioBankConstants.Outputs) > 0;
            // Same test as the input bank, using the output bank constant and IsOutputBank.
            if (outputBankActive)
            {
                int lines = _commsService.DiscreteIo.GetNumLines(DioBankConstants.Outputs);
                var list = new List<DioStatus>();
                var bits = new BitArray(BitConverter.GetBytes(_commsService.DiscreteIo.ReadLines(DioBankConstants.Outputs)));
                for (int i = 0; i < lines; i++)
                {
                    list.Add(new DioStatus(string.Format(Properties.Resources.DioStatusWindowOutputName, i), bits.Get(i)));
                }
                OutputBankStates = list;
                OutputBankVisible = true;
            }

        }
        
        [Reactive]
        public partial bool InputBankVisible { get; private set; }
        
        [Reactive]
        public partial bool OutputBankVisible { get; private set; }
        
        [Reactive]
        public partial List<DioStatus> InputBankStates { get; private set; }
        
        [Reactive]
        public partial List<DioStatus> OutputBankStates { get; private set; }

        public string SerialNumber => _commsService.SerialNumber;
        
        public string FirmwareVersion => _commsService.FirmwareVersion;
        
        public string DeviceName => _commsService.DeviceName;
        
        /// <summary>
        /// Both the comm card and DIO must be reported available; UpdateIoStatus checks this first
        /// on every poll.
        /// </summary>
        public bool IsDioAvailable => _commsService.CommCardAvailable && _commsService.DioAvailable;
        
        public void Dispose()
        {
            _disposables?.Dispose();
        }
    }
}
