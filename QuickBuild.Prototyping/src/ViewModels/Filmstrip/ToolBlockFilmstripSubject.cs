/*
 * Holds the database the filmstrip shows and the database-backed inputs that are replayed with it,
 * and reports a change of either as a change of Source. The explicit Source setter and Dispose
 * both go through SetSources. The setter keeps the current input sources, while Dispose clears
 * both. Changed events of the input sources are forwarded as the same Source notification.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cognex.Filmstrip;
using QuickBuild.Prototyping.Controller.ImageDb;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip
{
    /// <summary>
    /// Replays database frames through a tool block: Source is the database the filmstrip shows,
    /// and each frame has a burst for every image input that takes its images from a database.
    /// </summary>
    internal class ToolBlockFilmstripSubject : IFilmstripSubject, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Owned here: it is disposed when another instance replaces it or when the subject is
        /// disposed.
        /// </summary>
        private MultiImageDbFilmstripSource _inputSources;
        private IImageDbController _source;

        public ToolBlockFilmstripSubject(ToolReplayer replayer)
        {
            Replayer = replayer;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ReadOnlyObservableCollection<IAcquisitionSource> AcquisitionSources { get; private set; } =
            new ReadOnlyObservableCollection<IAcquisitionSource>(new ObservableCollection<IAcquisitionSource>());

        public IReplayer Replayer { get; }
        public IRecorder Recorder => null;

        object IFilmstripSubject.Source
        {
            get => _source;
            // Keeps the current input sources. A value that is not a database controller clears
            // the source.
            set => SetSources(value as IImageDbController, _inputSources);
        }

        public void SetState(SubjectState state)
        {
        }

        /// <summary>
        /// Shows the frames of source, replayed into the inputs of inputSources.
        /// </summary>
        public void SetSources(IImageDbController source, MultiImageDbFilmstripSource inputSources)
        {
            // The old instance is unsubscribed and disposed only when a different instance
            // replaces it.
            if (_inputSources != null && _inputSources != inputSources)
            {
                _inputSources.Changed -= InputSourcesOnChanged;
                _inputSources.Dispose();
            }

            _source = source;
            _inputSources = inputSources;
            if (_inputSources != null)
            {
                _inputSources.Changed += InputSourcesOnChanged;
            }

            // A new read-only collection is built each time instead of updating the old one. With
            // null input sources it is empty.
            AcquisitionSources = new ReadOnlyObservableCollection<IAcquisitionSource>(
                new ObservableCollection<IAcquisitionSource>(_inputSources?.Items ?? Enumerable.Empty<IAcquisitionSource>()));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IFilmstripSubject.Source)));
        }

        public void Dispose()
        {
            // Clears the source and disposes the current input sources through the same path as
            // any other change.
            SetSources(null, null);
        }

        private void InputSourcesOnChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IFilmstripSubject.Source)));
        }
    }
}
