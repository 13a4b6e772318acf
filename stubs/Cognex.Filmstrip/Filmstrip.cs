// Stand-in for an outside filmstrip library that no registry serves: the filmstrip model, its contracts and its controller.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cognex.Filmstrip
{
    public enum SubjectState
    {
        Hydrated,
        Playing,
        Recording
    }

    /// <summary>
    /// Where the images of a burst come from.
    /// </summary>
    public interface IAcquisitionSource
    {
        string Name { get; }
        int Port { get; }
    }

    public interface IRecorder
    {
        bool CanRecord { get; }
    }

    /// <summary>
    /// Plays frames: one, or a series with PlaybackDelay seconds between them.
    /// </summary>
    public interface IReplayer
    {
        event EventHandler PlaybackError;
        event EventHandler PlaybackStopped;
        event EventHandler<Frame.Model> FramePlayed;

        bool CanPlay { get; }
        double PlaybackDelay { get; set; }
        void Play(Frame.Model frame);
        void Play(IEnumerator<Frame.Model> frameEnumerator);
        void Stop();
    }

    /// <summary>
    /// What a filmstrip shows: its Source holds the frames, a burst per acquisition source. A
    /// subject raises PropertyChanged for Source when the frames change.
    /// </summary>
    public interface IFilmstripSubject
    {
        ReadOnlyObservableCollection<IAcquisitionSource> AcquisitionSources { get; }
        object Source { get; set; }
        IReplayer Replayer { get; }
        IRecorder Recorder { get; }
        void SetState(SubjectState state);
    }

    public interface IFilmstrip
    {
        ReadOnlyObservableCollection<Frame.Model> Frames { get; }
        void DeleteFrames(IEnumerable<Frame.Model> frames);
    }

    public interface IFilmstripFactory
    {
        IFilmstrip CreateFilmstrip(IFilmstripSubject subject);
    }

    /// <summary>
    /// Makes the view model that shows one frame in the filmstrip.
    /// </summary>
    public interface IViewModelFactory
    {
        object CreateViewModel(IFilmstripSubject subject, Frame.Model frame);
    }

    public class Acquisition
    {
        public Acquisition(int source)
        {
            Source = source;
        }

        /// <summary>
        /// The index of the image in its source.
        /// </summary>
        public int Source { get; }
    }

    public static class Burst
    {
        /// <summary>
        /// The images of one acquisition source in a frame.
        /// </summary>
        public class Model
        {
            public Model(IAcquisitionSource source, IEnumerable<Acquisition> acquisitions)
            {
                Source = source;
                Acquisitions = acquisitions.ToArray();
            }

            public IAcquisitionSource Source { get; }
            public IReadOnlyList<Acquisition> Acquisitions { get; }
        }
    }

    public abstract class NotifyingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class FilmstripState : NotifyingObject
    {
        private SubjectState _subjectState;

        public SubjectState SubjectState
        {
            get => _subjectState;
            set => Set(ref _subjectState, value);
        }
    }

    /// <summary>
    /// Keeps the subject and the filmstrip the factory builds from it, tracks the current frame,
    /// plays frames through the subject's replayer and records by setting the subject's state.
    /// </summary>
    public class Controller : NotifyingObject, IDisposable
    {
        private readonly IFilmstripFactory _factory;
        private IFilmstripSubject _subject;
        private IFilmstrip _filmstrip;
        private Frame.Model _currentFrame;
        private double _playbackDelay;
        private bool _looping;

        public Controller(IFilmstripFactory factory)
        {
            _factory = factory;
        }

        public FilmstripState State { get; } = new FilmstripState();

        public IFilmstripSubject Subject
        {
            get => _subject;
            set
            {
                Attach(false);
                Set(ref _subject, value);
                Attach(true);
                RebuildFilmstrip();
            }
        }

        public IFilmstrip Filmstrip
        {
            get => _filmstrip;
            private set => Set(ref _filmstrip, value);
        }

        public Frame.Model CurrentFrame
        {
            get => _currentFrame;
            set => Set(ref _currentFrame, value);
        }

        public double PlaybackDelay
        {
            get => _playbackDelay;
            set => Set(ref _playbackDelay, value);
        }

        public bool Looping
        {
            get => _looping;
            set => Set(ref _looping, value);
        }

        public void StartRecording()
        {
            State.SubjectState = SubjectState.Recording;
            Subject?.SetState(SubjectState.Recording);
        }

        public void StopRecording()
        {
            if (State.SubjectState != SubjectState.Recording)
            {
                return;
            }

            State.SubjectState = SubjectState.Hydrated;
            Subject?.SetState(SubjectState.Hydrated);
            RebuildFilmstrip();
        }

        public void Play(Frame.Model frame)
        {
            if (frame == null || Subject?.Replayer == null)
            {
                return;
            }

            CurrentFrame = frame;
            Subject.Replayer.Play(frame);
        }

        /// <summary>
        /// Plays the frames from the current one to the last, and round again while Looping.
        /// </summary>
        public void PlayFromCurrent()
        {
            var frames = Filmstrip?.Frames.ToArray() ?? Array.Empty<Frame.Model>();
            if (Subject?.Replayer == null || frames.Length == 0)
            {
                return;
            }

            State.SubjectState = SubjectState.Playing;
            Subject.SetState(SubjectState.Playing);
            Subject.Replayer.PlaybackDelay = PlaybackDelay;
            Subject.Replayer.Play(FramesFrom(frames, Math.Max(Array.IndexOf(frames, CurrentFrame), 0)).GetEnumerator());
        }

        public void StopPlaying()
        {
            Subject?.Replayer?.Stop();
        }

        public void Dispose()
        {
            Attach(false);
        }

        private IEnumerable<Frame.Model> FramesFrom(Frame.Model[] frames, int start)
        {
            do
            {
                for (var i = start; i < frames.Length; i++)
                {
                    yield return frames[i];
                }

                start = 0;
            }
            while (Looping);
        }

        private void RebuildFilmstrip()
        {
            Filmstrip = Subject == null ? null : _factory.CreateFilmstrip(Subject);
            if (CurrentFrame != null && Filmstrip?.Frames.Contains(CurrentFrame) != true)
            {
                CurrentFrame = Filmstrip?.Frames.FirstOrDefault();
            }
        }

        private void Attach(bool attach)
        {
            if (Subject is INotifyPropertyChanged notifying)
            {
                if (attach)
                {
                    notifying.PropertyChanged += OnSubjectPropertyChanged;
                }
                else
                {
                    notifying.PropertyChanged -= OnSubjectPropertyChanged;
                }
            }

            if (Subject?.Replayer is IReplayer replayer)
            {
                if (attach)
                {
                    replayer.FramePlayed += OnFramePlayed;
                    replayer.PlaybackStopped += OnPlaybackStopped;
                }
                else
                {
                    replayer.FramePlayed -= OnFramePlayed;
                    replayer.PlaybackStopped -= OnPlaybackStopped;
                }
            }
        }

        private void OnSubjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IFilmstripSubject.Source))
            {
                RebuildFilmstrip();
            }
        }

        private void OnFramePlayed(object sender, Frame.Model frame) => CurrentFrame = frame;

        private void OnPlaybackStopped(object sender, EventArgs e)
        {
            if (State.SubjectState == SubjectState.Playing)
            {
                State.SubjectState = SubjectState.Hydrated;
                Subject?.SetState(SubjectState.Hydrated);
            }
        }
    }
}

namespace Cognex.Filmstrip.Frame
{
    /// <summary>
    /// One frame of a filmstrip: a burst of images per acquisition source.
    /// </summary>
    public class Model
    {
        public Model(IEnumerable<Burst.Model> bursts)
        {
            Bursts = bursts.ToArray();
        }

        public IReadOnlyList<Burst.Model> Bursts { get; }
        public bool HasImages => Bursts.Any(b => b.Acquisitions.Count > 0);
    }
}

namespace Cognex.Filmstrip.Utils
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToArray())
            {
                action(item);
            }
        }
    }
}

namespace Cognex.VisionPro.UI.Implementation.Filmstrip
{
    /// <summary>
    /// The single, unnamed acquisition source of a filmstrip over one image stream.
    /// </summary>
    public class AcquisitionSource : Cognex.Filmstrip.IAcquisitionSource
    {
        public string Name => string.Empty;
        public int Port => 0;
    }
}
