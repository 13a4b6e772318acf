/*
 * Exposes an image database document to the filmstrip as a display-only subject. It has no
 * recorder or replayer logic, and SetState does nothing. Source keeps a single Changed
 * subscription on the current controller. Controller changes are forwarded as a PropertyChanged
 * for Source, except while the document's filmstrip is deleting. Dispose clears Source to drop
 * that subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Cognex.Filmstrip;
using Cognex.VisionPro.UI.Implementation.Filmstrip;

using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip
{
  internal class ImageDbFilmstripSubject : IFilmstripSubject, INotifyPropertyChanged, IDisposable
  {
    public ReadOnlyObservableCollection<IAcquisitionSource> AcquisitionSources { get; } =  new ReadOnlyObservableCollection<IAcquisitionSource>(
        new ObservableCollection<IAcquisitionSource>
        {
          new AcquisitionSource()
        });

    private readonly ImageDbDocumentViewModel _imageDbDocumentViewModel;
    private IImageDbController _source;

    public ImageDbFilmstripSubject(ImageDbDocumentViewModel imageDbDocumentViewModel)
    {
      _imageDbDocumentViewModel = imageDbDocumentViewModel;
    }

    #region PropertyChangedEvent

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region IFilmstripViewSubject

    public void SetState(SubjectState state) { }

    object      IFilmstripSubject.Source               
    { 
      get => Source; 
      // Only an ImageDbController instance gets through this cast; any other object, including
      // other IImageDbController implementations, sets Source to null.
      set => Source = value as ImageDbController;
    }

    public IReplayer Replayer                          { get; }
    public IRecorder Recorder                          { get; }

    public IImageDbController Source
    { 
      get => _source;
      set
      {
        // The same instance returns early, so the handler is never attached twice and no
        // PropertyChanged is raised.
        if (ReferenceEquals(_source, value))
        {
          return;
        }

        if (_source != null) _source.Changed -= CdbImageDbOnChanged;
        _source                               = value;
        if (_source != null) _source.Changed += CdbImageDbOnChanged;
        OnPropertyChanged();
      }
    }

    private void     CdbImageDbOnChanged(object sender, EventArgs e)
    {
      // Notifications are skipped while the filmstrip is deleting; a null Controller or Filmstrip
      // lets the notification through.
      if (((ImageDbFilmstrip) _imageDbDocumentViewModel.Controller?.Filmstrip
      )?.Deleting ==
          true)
      {
        return;
      }

      OnPropertyChanged(nameof(Source));
    }

    protected void     OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public virtual void      Dispose()
    {
      // Going through the setter detaches the Changed handler and raises PropertyChanged for
      // Source.
      Source = null;
    }


    #endregion
  }
}
