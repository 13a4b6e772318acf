/*
 * Exposes playback commands, a playing flag and a decimal delay for a toolbar bound to a swappable
 * filmstrip Controller. Each Controller assignment runs HandleControllerChanged, which rebuilds
 * the commands around the new instance, copies its delay and replaces the subscriptions on its
 * Subject, PlaybackDelay and State. Subject and acquisition source changes make WPF requery
 * command availability, while State changes feed IsPlaying through a nested SubjectState
 * subscription. Each subscription slot is disposed before it is replaced, so only the current
 * Controller's objects drive this view model.
 */
using System;
using System.Globalization;
using System.Reactive.Disposables;
using System.Windows.Input;
using Cognex.Filmstrip;
using Cognex.Filmstrip.Commands;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.ViewModels
{
    // The namespace QuickBuild.Prototyping.Controller would hide the filmstrip controller.
    using Controller = Cognex.Filmstrip.Controller;

    public sealed partial class PlaybackToolBarViewModel : ReactiveObject, IDisposable
    {
        /// <summary>
        /// Recreated on each Controller change, so one Dispose detaches every handler on the
        /// previous Controller.
        /// </summary>
        private CompositeDisposable _controllerSubscriptions;
        private IDisposable _aquisitionSourcesChangedSuscription;
        private IDisposable _subjectStateSubscription;
        private IDisposable _propertyChangedSubscription = new CompositeDisposable();

        public PlaybackToolBarViewModel()
        {
            this.CreateCommands();
            // WhenPropertyChanged reports the initial value by default, so HandleControllerChanged
            // runs here once with a null Controller and again on each assignment.
            this._propertyChangedSubscription = this.WhenPropertyChanged(x => x.Controller).Subscribe(_ => this.HandleControllerChanged());
        }

        [Reactive]
        public partial Controller Controller { get; set; }

        [Reactive]
        public partial ICommand PlayFromCurrent { get; private set; }

        [Reactive]
        public partial ICommand PlayFirst { get; private set; }

        [Reactive]
        public partial ICommand PlayPrevious { get; private set; }

        [Reactive]
        public partial ICommand PlayNext { get; private set; }

        [Reactive]
        public partial ICommand PlayLast { get; private set; }

        [Reactive]
        public partial ICommand ReplayFrame { get; private set; }

        [Reactive]
        public partial ICommand ToggleLooping { get; private set; }

        [Reactive]
        public partial ICommand StopPlaying { get; private set; }

        [Reactive]
        public partial bool IsPlaying { get; private set; }

        public decimal PlaybackDelay
        {
            get
            {
                // The null-conditional access yields null without a Controller, so the toolbar
                // shows zero.
                if (this.Controller?.PlaybackDelay == null)
                {
                    return decimal.Zero;
                }

                // Example: a Controller delay of 0.25 comes back as 0.25m, converted with the
                // invariant culture.
                return Convert.ToDecimal(this.Controller?.PlaybackDelay, CultureInfo.InvariantCulture);
            }

            set
            {
                if (this.Controller != null)
                {
                    // Without a Controller the value is dropped, but the change is still raised so
                    // bindings re-read the getter.
                    this.Controller.PlaybackDelay = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }

                this.RaisePropertyChanged(nameof(this.PlaybackDelay));
            }
        }

        public void Dispose()
        {
            // Clearing Controller first fires HandleControllerChanged through the still-live
            // property subscription, which disposes the controller subscriptions and rebuilds the
            // commands around null.
            this.Controller = null;
            this._controllerSubscriptions?.Dispose();
            this._aquisitionSourcesChangedSuscription?.Dispose();
            this._propertyChangedSubscription?.Dispose();
            this._subjectStateSubscription?.Dispose();
        }

        private void CreateCommands()
        {
            // Each command captures the Controller passed here, so all are rebuilt on a Controller
            // change; the Reactive setters let bound buttons pick up the new instances.
            this.PlayFromCurrent = new PlayFromCurrentCommand(this.Controller);
            this.StopPlaying = new StopPlayingCommand(this.Controller);
            this.PlayFirst = new PlayFirstCommand(this.Controller);
            this.PlayPrevious = new PlayPreviousCommand(this.Controller);
            this.PlayNext = new PlayNextCommand(this.Controller);
            this.PlayLast = new PlayLastCommand(this.Controller);
            this.ReplayFrame = new ReplayFrameCommand(this.Controller);
            this.ToggleLooping = new ToggleLoopingCommand(this.Controller);
        }

        private void HandleControllerChanged()
        {
            this.CreateCommands();
            // Goes through the setter, which writes the value back to the new Controller and
            // notifies bindings.
            this.PlaybackDelay = this.Controller?.PlaybackDelay != null
                                     ? Convert.ToDecimal(this.Controller?.PlaybackDelay, CultureInfo.InvariantCulture)
                                     : decimal.Zero;
            // Disposing before replacing stops the previous Controller's handlers from reaching
            // this instance.
            this._controllerSubscriptions?.Dispose();
            this._controllerSubscriptions = new CompositeDisposable();
            this.Controller?
                .WhenPropertyChanged(x => x.Subject)
                .Subscribe(_ => this.HandleControllerSubjectChanged())
                .DisposeWith(this._controllerSubscriptions);

            this.Controller?
                .WhenPropertyChanged(x => x.PlaybackDelay)
                .Subscribe(_ => this.PlaybackDelay = Convert.ToDecimal(this.Controller?.PlaybackDelay, CultureInfo.InvariantCulture))
                .DisposeWith(this._controllerSubscriptions);

            this.Controller?
                .WhenPropertyChanged(x => x.State)
                .Subscribe(state => this.HandleStateChanged())
                .DisposeWith(this._controllerSubscriptions);
        }

        private void HandleControllerSubjectChanged()
        {
            // A new Subject may change which commands can execute, so WPF re-evaluates CanExecute.
            CommandManager.InvalidateRequerySuggested();
            this._aquisitionSourcesChangedSuscription?.Dispose();
            // Each later acquisition source change requeries again; without a Subject the slot
            // stays null.
            this._aquisitionSourcesChangedSuscription = this.Controller.Subject?.AcquisitionSources.ToObservableChangeSet(x => x).Subscribe(_ => CommandManager.InvalidateRequerySuggested());
        }

        private void HandleStateChanged()
        {
            // Set from the current State before subscribing; a null State gives false.
            this.IsPlaying = this.Controller.State?.SubjectState == SubjectState.Playing;
            this._subjectStateSubscription?.Dispose();
            // Only the current State object's SubjectState may drive IsPlaying, hence the dispose
            // first.
            this._subjectStateSubscription = this.Controller
                                                 .State?
                                                 .WhenPropertyChanged(x => x.SubjectState)
                                                 .Subscribe(subjectState => this.IsPlaying = subjectState.Value == SubjectState.Playing);
        }
    }
}
