using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using QuickBuild.Prototyping.Services.ImageDb;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    /// <summary>
    /// One row per stream of an open database. DatabaseId and StreamId raise no change
    /// notifications.
    /// </summary>
    public class ImageDbStreamInfo : ReactiveObject
    {
        [Reactive]
        public string DatabaseName { get; set; }

        public Guid DatabaseId { get; set; }

        [Reactive]
        public string StreamName { get; set; }

        public int StreamId { get; set; }

        [Reactive]
        public ImageDbState State { get; set; }
    }
}
