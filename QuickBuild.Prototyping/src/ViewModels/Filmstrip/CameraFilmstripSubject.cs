/*
 * Connects a camera document to the filmstrip by pairing an image database controller with a
 * CameraRecorder built from the camera source accessor. Setting Source moves the Changed
 * subscription to the new controller and points the recorder at it. Database changes become a
 * PropertyChanged for Source unless the recorder is recording or the filmstrip is deleting.
 * SetState passes the state to the recorder before raising StateChanged. Dispose sets the recorder
 * to Hydrated, saves its source, then clears Source.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Cognex.Filmstrip;
using Cognex.VisionPro.UI.Implementation.Filmstrip;

using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Controller.ImageSource;
using QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip
{
  internal class CameraFilmstripSubject : IFilmstripSubject, INotifyPropertyChanged, IDisposable
  {
    /// <summary>
    /// A single default AcquisitionSource, fixed for the object's lifetime; the read-only wrapper
    /// keeps consumers from adding or removing entries.
    /// </summary>
    public ReadOnlyObservableCollection<IAcquisitionSource> AcquisitionSources { get; } =  new ReadOnlyObservableCollection<IAcquisitionSource>(
        new ObservableCollection<IAcquisitionSource>
        {
          new AcquisitionSource()
        });


    private readonly CameraDocumentViewModel _cameraDocumentViewModel;
    private readonly CameraRecorder _recorder;
    private          IImageDbController _source;
    private          SubjectState _state;

    public CameraFilmstripSubject(CameraDocumentViewModel cameraDocumentViewModel, CameraSourceAccessor cameraSourceAccessor)
    {
      _cameraDocumentViewModel = cameraDocumentViewModel;
      _recorder = new CameraRecorder(cameraSourceAccessor);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void SetState(SubjectState state)
    {
      _state = state;
      // The recorder is switched before StateChanged fires, so handlers already see the recorder
      // in the new state.
      _recorder.SetState(state);
      StateChanged?.Invoke(this, state);
    }

    #region IFilmstripSubject
    object          IFilmstripSubject.Source                     
    { 
      get => Source; 
      // Any value that is not an IImageDbController becomes null through the `as` cast, which
      // clears Source.
      set => Source = value as IImageDbController;
    }

    public virtual IReplayer    Replayer                         { get; }
    IRecorder       IFilmstripSubject.Recorder { get => _recorder; }
    public CameraRecorder       Recorder                         { get => _recorder; }
    public void                 Dispose()
    {
      // Order matters: the recorder leaves its current state before its source is saved, and
      // Source is cleared last so the Changed handler is detached.
      _recorder.SetState(SubjectState.Hydrated);
      _recorder.Source?.Save();
      Source = null;
    }
    public event EventHandler<SubjectState> StateChanged;

    #endregion

    public IImageDbController Source
    { 
      get => _source;
      set
      {
        // Assigning the same instance returns early, which avoids a duplicate Changed subscription
        // and a redundant PropertyChanged.
        if (ReferenceEquals(_source, value))
        {
          return;
        }

        if (_source != null)
        {
          _source.Changed -= CdbImageDbOnChanged;
        }

        _source           = value;
        _recorder.Source  = value;
        // A new acquisition source wrapper is built on every change, including when value is null.
        _recorder.AcquisitionSource =  new ImageDbFilmstripAcquisitionSource(value, 0); // NOTE: Sake of simplicity we always pick CDB no 0 as the one we store images in 

        if (_source != null)
        {
          _source.Changed += CdbImageDbOnChanged;
        }

        OnPropertyChanged();
      }
    }

    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #region Private

    private void CdbImageDbOnChanged(object sender, EventArgs e)
    {
      // Database changes made during recording do not refresh the bound Source.
      if (Recorder.Recording)
      {
        return;
      }

      // A null Controller or Filmstrip yields null, which is not true, so the notification still
      // goes out.
      if (((ImageDbFilmstrip) _cameraDocumentViewModel.Controller?.Filmstrip)?.Deleting == true)
      {
        return;
      }

      OnPropertyChanged(nameof(Source));
    }

    #endregion
  }
}
