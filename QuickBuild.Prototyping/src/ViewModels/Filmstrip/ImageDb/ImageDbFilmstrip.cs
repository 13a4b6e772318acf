/*
 * Turns the subject's image database into filmstrip frames and deletes frames through that
 * database. The frame list is rebuilt from scratch at construction and after each deletion, with
 * one frame per database frame. Each frame holds one burst per acquisition source, and that
 * burst's single acquisition carries the frame index. The factory makes a new filmstrip for each
 * subject it is given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cognex.Filmstrip;
using Cognex.Filmstrip.Frame;
using QuickBuild.Prototyping.Controller.ImageDb;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip.ImageDb
{
    /// <summary>
    /// The frames of the subject's database: frame i holds, for each acquisition source of the
    /// subject, a burst with image i.
    /// </summary>
    internal class ImageDbFilmstrip : IFilmstrip
    {
        private readonly IFilmstripSubject _subject;
        private readonly ObservableCollection<Model> _frames = new ObservableCollection<Model>();

        public ImageDbFilmstrip(IFilmstripSubject subject)
        {
            _subject = subject;
            Frames = new ReadOnlyObservableCollection<Model>(_frames);
            LoadFrames();
        }

        public ReadOnlyObservableCollection<Model> Frames { get; }

        /// <summary>
        /// True while frames are deleted, so the database's changes can be told from others.
        /// </summary>
        public bool Deleting { get; private set; }

        public void DeleteFrames(IEnumerable<Model> frames)
        {
            // Frames not in the list give index -1 and are dropped. The indexes are taken before
            // the database changes, because the list is rebuilt afterwards.
            var indexes = frames.Select(f => _frames.IndexOf(f)).Where(i => i >= 0).ToArray();
            Deleting = true;
            try
            {
                (_subject.Source as IImageDbController)?.DeleteImage(indexes);
            }
            finally
            {
                // Reset in finally so that a failing delete does not leave the flag set.
                Deleting = false;
            }

            LoadFrames();
        }

        private void LoadFrames()
        {
            _frames.Clear();
            if (!(_subject.Source is IImageDbController database))
            {
                return;
            }

            var frameCount = database.GetFrameList().Count;
            for (var index = 0; index < frameCount; index++)
            {
                // Copied on each iteration so that every lambda captures its own index. With three
                // database frames, frames 0, 1 and 2 each get one burst per source, holding
                // acquisition 0, 1 or 2.
                var frameIndex = index;
                _frames.Add(new Model(_subject.AcquisitionSources.Select(s => new Burst.Model(s, new[] { new Acquisition(frameIndex) }))));
            }
        }
    }

    internal class ImageDbFilmstripFactory : IFilmstripFactory
    {
        public IFilmstrip CreateFilmstrip(IFilmstripSubject subject) => new ImageDbFilmstrip(subject);
    }
}
