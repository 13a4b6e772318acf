/*
 * Describes one stream of an open image database. DatabaseName, StreamName and State raise change
 * notifications, while the two ids are plain properties.
 */
using System;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using QuickBuild.Prototyping.Services.ImageDb;

namespace QuickBuild.Prototyping.Controller.ImageDb
{
    public partial class ImageDbStreamInfo : ReactiveObject
    {
        [Reactive]
        public partial string DatabaseName { get; set; }

        public Guid DatabaseId { get; set; }

        [Reactive]
        public partial string StreamName { get; set; }

        public int StreamId { get; set; }

        [Reactive]
        public partial ImageDbState State { get; set; }
    }
}
