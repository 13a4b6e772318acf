/*
 * Keeps a live, sorted list of every available image source by merging DynamicData change sets
 * from cameras and from database streams into one bound collection. The list is kept up to date
 * until Dispose releases the subscription. CreateSourceView then turns a selected entry into an
 * accessor that reads images from it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Binding;
using QuickBuild.Services;
using QuickBuild.Prototyping.Controller.ImageDb;
using QuickBuild.Prototyping.Services;
using QuickBuild.Prototyping.Services.ImageDb;
using ReactiveUI;

namespace QuickBuild.Prototyping.Controller.ImageSource
{
    public class ImageSourceProvider : IImageSourceProvider
    {
        private readonly ICamerasService _camerasService;
        private readonly IImageDbService _imageDatabases;
        private readonly ReadOnlyObservableCollection<ImageSourceInfo> _availableSources;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ImageSourceProvider(ICamerasService camerasService, IImageDbService imageDbService)
        {
            _camerasService = camerasService;
            _imageDatabases = imageDbService;
            
            // Cameras are keyed by id text. A change to IsConnected refreshes the item, and each
            // added camera becomes a new ImageSourceInfo.
            var camerasCache = camerasService.CameraInfos
                .ToObservableChangeSet(x => x.Id.ToString())
                .AutoRefresh(info => info.IsConnected)
                .Transform(x => new ImageSourceInfo(x));

            // Databases are refreshed on State or Name changes. SelectMany flattens each database
            // into one item per stream, keyed by the database id text followed by the stream id.
            // This gives both caches string keys, which Merge needs.
            var imagesDbCache = _imageDatabases.Databases
                .ToObservableChangeSet(x => x.Id)
                .AutoRefresh(x => x.State)
                .AutoRefresh(x => x.Name)
                .SelectMany(x => x.StreamInfo, info => info.DatabaseId.ToString() + info.StreamId.ToString())
                .Transform(x => new ImageSourceInfo(x));

            // The subscription is held in _disposables, so the bound collection stops updating
            // after Dispose.
            camerasCache
                .Merge(imagesDbCache)
                .Sort(new ImageSourceInfoComparer())

                .Bind(out _availableSources)
                .Subscribe()
                .DisposeWith(_disposables);
        }

        public ReadOnlyObservableCollection<ImageSourceInfo> AvailableSources => _availableSources;

        public IImageSourceAccess CreateSourceView(ImageSourceInfo source)
        {
            switch (source.SourceType)
            {
                case ImageSourceType.ImageDatabase:
                    return new ImageDbSourceAccessor(_imageDatabases, source.SourceId, source.StreamId);
                case ImageSourceType.Camera:
                    return new CameraSourceAccessor(_camerasService, source.SourceId);
                default:
                    // Any SourceType other than the two handled cases throws.
                    throw new ApplicationException();
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        private class ImageSourceInfoComparer : IComparer<ImageSourceInfo>
        {
            public int Compare(ImageSourceInfo x, ImageSourceInfo y)
            {
                // The negation puts higher SourceType values first. Ties sort by Source with
                // ordinal comparison, which is case-sensitive, so "B" sorts before "a".
                var typeCompare = -x.SourceType.CompareTo(y.SourceType);
                return typeCompare == 0 ? string.Compare(x.Source, y.Source, StringComparison.Ordinal) : typeCompare;
            }
        }
    }

    public static class ImageSourceProviderExtension
    {
        public static ImageSourceInfo GetImageSourceInfo(this IImageSourceProvider provider, Guid sourceId)
        {
            // Matches SourceId only, so a database with several streams returns whichever stream
            // sorts first. Returns null when nothing matches.
            return provider.AvailableSources.FirstOrDefault(s => s.SourceId == sourceId);
        }
    }
}
