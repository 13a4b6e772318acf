/*
 * Provides the document view model for one camera: it shows the latest acquired image, acquires on
 * command, and lets the user pick an image database for the camera's filmstrip. The constructor
 * wires a CameraSourceAccessor, whose NewImage event updates LastAcquisition on the captured
 * dispatcher. When the camera has a FIFO, it also builds a filmstrip controller around a
 * CameraFilmstripSubject. The selectable sources are bound to the open databases. Setting
 * FilmstripSource stores its Id on the camera info and points the subject at the matching
 * database. Dispose detaches handlers and then releases everything gathered in _disposables.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Cognex.Desktop.Tools.Docking;
using Cognex.Filmstrip;
using Cognex.Vision;
using Cognex.Vision.Acquisition;
using Cognex.Vision.ImageFile;
using DynamicData;
using DynamicData.Binding;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.Services.ImageDb;
using QuickBuild.Prototyping.Services.ImageDb.Cdb;
using QuickBuild.Prototyping.ViewModels.Filmstrip;
using QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb;
using QuickBuild.Services;
using QuickBuild.Services.Utils;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace QuickBuild.Prototyping.ViewModels
{
    internal partial class CameraDocumentViewModel : DocumentViewModel
    {
        private readonly ICamerasService _camerasService;
        private readonly ICameraInfo _cameraInfo;
        private readonly IImageDbService _imageDbService;
        private readonly IApplicationUI _applicationUI;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly CameraSourceAccessor _cameraSourceAccessor;
        private readonly ReadOnlyObservableCollection<IFilmstripSource> _availableFilmstripSources;
        private IFilmstripSource _filmstripSource;
        /// <summary>
        /// Receives each trigger mode passed to HandleTriggerModeChange, including the initial one
        /// published when a FIFO is subscribed.
        /// </summary>
        private readonly Subject<AcqTriggerModelConstants> _triggerModeStream = new Subject<AcqTriggerModelConstants>();
        /// <summary>
        /// Last published trigger mode, so AcqFifoOnChanged publishes only actual changes and not
        /// every Changed event.
        /// </summary>
        private AcqTriggerModelConstants _lastTriggerMode;
        /// <summary>
        /// Captured at construction so the NewImage handler can set LastAcquisition on the thread
        /// that created this view model.
        /// </summary>
        private readonly Dispatcher _dispatcher = DispatcherScheduler.Current.Dispatcher;

        public event EventHandler Disposing;

        public CameraDocumentViewModel(ICamerasService camerasService, ICameraInfo cameraInfo, IImageDbService imageDbService, IApplicationUI applicationUI) : base(null)
        {
            _camerasService = camerasService;
            _cameraInfo = cameraInfo;
            _imageDbService = imageDbService;
            _applicationUI = applicationUI;

            _cameraSourceAccessor = new CameraSourceAccessor(camerasService, _cameraInfo.Id);
            _cameraSourceAccessor.NewImage += CameraSourceAccessorOnNewImage;

            // AcqFifo looks the camera up in the service on every read, so it is read once here
            // for the manual-trigger check.
            var acqFifo = AcqFifo;

            Title = _cameraInfo.Name;
            IconSource = ImageLoader.LoadImage("VideoCamera_24x.png");
            ContentId = _cameraInfo.Id.ToString();

            // In manual trigger mode one image is acquired at once so the document has something
            // to show; a failure is reported in a dialog instead of aborting construction.
            if (acqFifo?.OwnedTriggerParams.TriggerModel == AcqTriggerModelConstants.Manual)
            {
                try
                {
                    LastAcquisition = acqFifo.Acquire(out _);
                }
                catch (Exception exception)
                {
                    _applicationUI.Dialogs.ShowErrorMessage(exception.Message);
                }
            }

            // With no FIFO there is no subject, so the controller gets a null Subject and no state
            // handler is attached.
            var subject = CreateNewSubject()?.DisposeWith(_disposables);
            if (subject != null)
            {
                subject.StateChanged += CameraFilmstripSubjectOnStateChanged;
            }

            _cameraInfo.WhenPropertyChanged(ci => ci.Name)
                       .Subscribe(ci => Title = ci.Value)
                       .DisposeWith(_disposables);

            Controller = new Cognex.Filmstrip.Controller(new ImageDbFilmstripFactory()) { Subject = subject }.DisposeWith(_disposables);

            // Each execution awaits the next image from the accessor; a failure comes out through
            // ThrownExceptions and is shown as an error message.
            var command = ReactiveCommand.CreateFromTask(async _ => { await _cameraSourceAccessor.NextImageAsync(); });
            command.ThrownExceptions.Subscribe(exception =>
            {
                _applicationUI.Dialogs.ShowErrorMessage(exception.Message);
            });

            _cameraSourceAccessor.UpdateCamera();
            
            // Publishes the current trigger mode immediately, then listens for FIFO changes.
            SubscribeToAcqFifoChanges();

            Acquire = command;

            ToolTip = Title;

            var blankFilmstrip = new NewFilmstripSource();

            // The blank "new" entry is added first, so First() in OnImageDatabasesChanged always
            // has an item. Wrappers are keyed by database Id and disposed when their database
            // leaves the list, and AutoRefresh re-emits them when their properties change. On the first emission FilmstripSource is still null, so the
            // blank entry gets selected; the assignment below then restores the saved choice.
            imageDbService.Databases.ToObservableChangeSet(a => a.Id)
                          .AutoRefresh()
                          .Transform(idbc => (IFilmstripSource)new ExistingFilmstripSource(idbc))
                          .DisposeMany()
                          .StartWithItem(blankFilmstrip, blankFilmstrip.Id)
                          .Bind(out _availableFilmstripSources)
                          .Subscribe(_ => OnImageDatabasesChanged())
                          .DisposeWith(_disposables);

            // Restores the saved choice; a missing or unknown saved Id falls back to the blank
            // entry.
            FilmstripSource = _availableFilmstripSources.FirstOrDefault(vm => vm.Id == cameraInfo.FilmstripSourceId) ?? blankFilmstrip;
        }

        /// <summary>
        /// Keeps the current selection while its Id is still listed. Otherwise, for example when
        /// the selected database is closed, it falls back to the blank entry and stops recording.
        /// </summary>
        private void OnImageDatabasesChanged()
        {
            if (_availableFilmstripSources.Any(s => s.Id == FilmstripSource?.Id))
            {
                return;
            }

            FilmstripSource = _availableFilmstripSources.First();

            Controller.StopRecording();
        }

        /// <summary>
        /// Reads the accessor's current image; a value that is not an IImage becomes null. The
        /// property is set synchronously through the dispatcher.
        /// </summary>
        private void CameraSourceAccessorOnNewImage(object sender, EventArgs e)
        {
            try
            {
                var image = _cameraSourceAccessor.CurrentImage() as IImage;
                _dispatcher.Invoke(() => LastAcquisition = image);
            }
            catch (Exception exception)
            {
                _applicationUI.Dialogs.ShowErrorMessage(exception.Message);
            }
        }

        /// <summary>
        /// Mirrors the subject's state into IsRecording. Only when recording starts with the blank
        /// entry selected does it ask for a file. Cancelling stops recording; otherwise a new
        /// database is created, opened and selected.
        /// </summary>
        private void CameraFilmstripSubjectOnStateChanged(object sender, SubjectState state)
        {
            IsRecording = state == SubjectState.Recording;

            if (!IsRecording || !(FilmstripSource is NewFilmstripSource))
            {
                return;
            }

            var (fileName, save) = _applicationUI.Dialogs.SelectFileToSave(ImageFileExtensions.Instance.ImageDbFilter);

            if (!save)
            {
                Controller.StopRecording();
                return;
            }

            // Write mode makes an empty database file. Closing it and waiting releases the file
            // before OpenDatabase opens it.
            new CdbImageDb(fileName, ImageFileModeConstants.Write).Close().Wait();

            _imageDbService.OpenDatabase(fileName);

            // Matched by path; the result is null if no listed source has that path.
            FilmstripSource = _availableFilmstripSources.FirstOrDefault(s => s.Path == fileName);
        }

        /// <summary>
        /// Returns null once the camera is no longer listed in the service.
        /// </summary>
        public IAcqFifo AcqFifo
        {
            get { return _camerasService.CameraInfos.FirstOrDefault(ci => ci.Id == _cameraInfo.Id)?.AcqFifo; }
            set
            {
                // Must come before UpdateCamera, because afterwards the getter returns the new
                // FIFO and the handler on the old one could no longer be removed.
                UnsubscribeFromAcqFifoChanges();
                // The camera is replaced by a new CameraInfo that carries the new FIFO and keeps
                // the other fields from _cameraInfo.
                _camerasService.UpdateCamera(new CameraInfo(_camerasService, _cameraInfo.Id, value, _cameraInfo.Model, _cameraInfo.Name,
                                                            _cameraInfo.SerialNumber,
                                                            _cameraInfo.InterfaceName, true, _cameraInfo.FilmstripSourceId));
                _cameraSourceAccessor.UpdateCamera();
                SubscribeToAcqFifoChanges();
            }
        }

        private void SubscribeToAcqFifoChanges()
        {
            if (AcqFifo != null)
            {
                var triggerMode = AcqFifo.OwnedTriggerParams.TriggerModel;
                HandleTriggerModeChange(triggerMode);

                AcqFifo.Changed += AcqFifoOnChanged;
            }
        }

        private void UnsubscribeFromAcqFifoChanges()
        {
            if (AcqFifo != null)
            {
                AcqFifo.Changed -= AcqFifoOnChanged;
            }
        }

        /// <summary>
        /// Republishes the trigger mode only when it differs from the last one.
        /// </summary>
        private void AcqFifoOnChanged(object sender, ChangedEventArgs e)
        {
            if (AcqFifo != null)
            {
                var triggerMode = AcqFifo.OwnedTriggerParams.TriggerModel;
                if (triggerMode != _lastTriggerMode)
                {
                    HandleTriggerModeChange(triggerMode);
                }
            }
        }

        private void HandleTriggerModeChange(AcqTriggerModelConstants triggerMode)
        {
            _lastTriggerMode = triggerMode;
            _triggerModeStream.OnNext(triggerMode);
        }

        public Cognex.Filmstrip.Controller Controller { get; }
        public IViewModelFactory ViewModelFactory { get; } = new ImageDbViewModelFactory();

        [Reactive]
        public partial bool IsRecording { get; set; }

        [Reactive]
        public partial IImage LastAcquisition { get; set; }

        public ICommand Acquire { get; }

        public interface IFilmstripSource
        {
            BitmapSource Icon { get; }
            string Name { get; }
            Guid Id { get; }
            string Path { get; }
        }

        internal class NewFilmstripSource : IFilmstripSource
        {
            public string Name => "(" + Properties.Resources.NewCameraFilmstripSourceText + ")";
            /// <summary>
            /// A fixed Id lets a saved selection of the blank entry match again and serves as its
            /// change-set key.
            /// </summary>
            public Guid Id { get; } = new Guid("4BB0D18B-735F-4A56-82D4-1FB747809F74");
            /// <summary>
            /// No file backs this entry.
            /// </summary>
            public string Path => null;
            public BitmapSource Icon { get; } = (BitmapSource)ImageLoader.LoadImage("ImageGroup_20.png");
        }

        public partial class ExistingFilmstripSource : ReactiveObject, IFilmstripSource, IDisposable
        {
            private readonly IImageDbController _idbc;

            public BitmapSource Icon { get; } = (BitmapSource)ImageLoader.LoadImage("DatabasePerformance_20x.png");

            /// <summary>
            /// Name is copied now and kept in sync; Id is copied once.
            /// </summary>
            public ExistingFilmstripSource(IImageDbController idbc)
            {
                _idbc = idbc;
                _idbc.PropertyChanged += IdbcOnPropertyChanged;

                Name = _idbc.Name;
                Id = _idbc.Id;
            }

            /// <summary>
            /// Only Name changes are forwarded; the reactive property raises change notification so
            /// AutoRefresh re-emits this wrapper.
            /// </summary>
            private void IdbcOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(_idbc.Name))
                {
                    Name = _idbc.Name;
                }
            }

            [Reactive]
            public partial string Name { get; private set; }

            public Guid Id { get; }
            /// <summary>
            /// Read live from the controller each time.
            /// </summary>
            public string Path => _idbc.Path;

            /// <summary>
            /// Called by DisposeMany when the database leaves the list, so the removed wrapper
            /// stops tracking it.
            /// </summary>
            public void Dispose()
            {
                _idbc.PropertyChanged -= IdbcOnPropertyChanged;
            }
        }

        public ReadOnlyObservableCollection<IFilmstripSource> AvailableFilmstripSources => _availableFilmstripSources;

        /// <summary>
        /// The selected Id is persisted on the camera info. The subject, if there is a FIFO,
        /// records into the database with the same Id, or into null when none matches. Recording
        /// is force-enabled only for the "new" entry.
        /// </summary>
        public IFilmstripSource FilmstripSource
        {
            get => _filmstripSource;
            set
            {
                _filmstripSource = value;
                _cameraInfo.FilmstripSourceId = value?.Id;
                // Subject is null when the camera had no FIFO, and the null-conditional
                // assignments below are then skipped.
                var subject = (CameraFilmstripSubject)Controller.Subject;
                // Source becomes null when no open database has the selected Id, as with the blank
                // entry.
                subject?.Source = _imageDbService.Databases.FirstOrDefault(c => c.Id == value?.Id) as ImageDbController;
                subject?.Recorder.ForceEnableRecording = value is NewFilmstripSource;
                IsNotNewFilmstripSource = !(value is NewFilmstripSource);
                // Raised by hand because the value lives in a plain backing field.
                this.RaisePropertyChanged();
            }
        }

        [Reactive]
        public partial bool IsNotNewFilmstripSource { get; set; }

        /// <summary>
        /// A subject is made only while the camera has a FIFO.
        /// </summary>
        private CameraFilmstripSubject CreateNewSubject()
        {
            if (AcqFifo != null)
            {
                return new CameraFilmstripSubject(this, _cameraSourceAccessor);
            }

            return null;
        }

        /// <summary>
        /// Disposing is raised first so listeners see the view model intact. The FIFO and accessor
        /// handlers are detached before the subject, controller and subscriptions in _disposables
        /// are released.
        /// </summary>
        public override void Dispose()
        {
            Disposing?.Invoke(this, EventArgs.Empty);

            base.Dispose();

            UnsubscribeFromAcqFifoChanges();
            _cameraSourceAccessor.NewImage -= CameraSourceAccessorOnNewImage;

            _disposables.Dispose();
        }
    }
}
