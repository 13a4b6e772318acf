/*
 * Exposes a recording toggle command and a recording flag for a toolbar bound to a swappable
 * filmstrip Controller. Each Controller assignment rebuilds the command around the new instance
 * and replaces the subscriptions on its Subject and State. Subject and acquisition source changes
 * trigger a WPF command requery, and State changes feed IsRecording through a nested SubjectState
 * subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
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

    public partial class RecordingToolBarViewModel : ReactiveObject, IDisposable
    {
        private CompositeDisposable _controllerSubscriptions;
        private IDisposable _propertyChangedSubscription = new CompositeDisposable();
        private IDisposable _aquisitionSourcesChangedSuscription;
        private IDisposable _subjectStateSubscription;

        public RecordingToolBarViewModel()
        {
            this.CreateCommands();
            // Fires once right away with a null Controller, since WhenPropertyChanged reports the
            // initial value by default, then on each assignment.
            this._propertyChangedSubscription = this.WhenPropertyChanged(x => x.Controller).Subscribe(_ => this.HandleControllerChanged());
        }

        [Reactive]
        public partial Controller Controller { get; set; }

        [Reactive]
        public partial ICommand ToggleRecording { get; private set; }

        [Reactive]
        public partial bool IsRecording { get; private set; }

        public void Dispose()
        {
            // Only the subscriptions are released; Controller stays assigned.
            this._controllerSubscriptions?.Dispose();
            this._aquisitionSourcesChangedSuscription?.Dispose();
            this._propertyChangedSubscription?.Dispose();
            this._subjectStateSubscription?.Dispose();
        }

        private void CreateCommands()
        {
            // The command captures the Controller passed here, so it is recreated on every
            // Controller change.
            this.ToggleRecording = new ToggleRecordingCommand(this.Controller);
        }

        private void HandleControllerChanged()
        {
            this.CreateCommands();
            // Drops the previous Controller's Subject and State watchers before new ones are
            // added.
            this._controllerSubscriptions?.Dispose();
            this._controllerSubscriptions = new CompositeDisposable();
            // A new Controller replaces the subject and state subscriptions below; without one,
            // those on the previous Controller are dropped here.
            if (this.Controller == null)
            {
                this._aquisitionSourcesChangedSuscription?.Dispose();
                this._subjectStateSubscription?.Dispose();
                // With no Controller nothing can be recording, so the flag is cleared rather than
                // left at its last value.
                this.IsRecording = false;
            }

            this.Controller?
                .WhenPropertyChanged(x => x.Subject)
                .Subscribe(_ => this.HandleControllerSubjectChanged())
                .DisposeWith(this._controllerSubscriptions);

            this.Controller?
                .WhenPropertyChanged(x => x.State)
                .Subscribe(state => this.HandleStateChanged())
                .DisposeWith(this._controllerSubscriptions);
        }

        private void HandleControllerSubjectChanged()
        {
            // A new Subject may change whether recording can be toggled, so WPF re-evaluates
            // CanExecute.
            CommandManager.InvalidateRequerySuggested();
            this._aquisitionSourcesChangedSuscription?.Dispose();
            // Later acquisition source changes requery again; the slot stays null without a
            // Subject.
            this._aquisitionSourcesChangedSuscription = this.Controller.Subject?.AcquisitionSources.ToObservableChangeSet(x => x).Subscribe(_ => CommandManager.InvalidateRequerySuggested());
        }

        private void HandleStateChanged()
        {
            // Set from the current State first; a null State gives false.
            this.IsRecording = this.Controller.State?.SubjectState == SubjectState.Recording;
            this._subjectStateSubscription?.Dispose();
            // Disposing first leaves only the current State object's SubjectState driving
            // IsRecording.
            this._subjectStateSubscription = this.Controller
                                                 .State?
                                                 .WhenPropertyChanged(x => x.SubjectState)
                                                 .Subscribe(subjectState => this.IsRecording = subjectState.Value == SubjectState.Recording);
        }
    }
}
