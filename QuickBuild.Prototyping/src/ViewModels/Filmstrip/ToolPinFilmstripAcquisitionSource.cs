/*
 * Builds one filmstrip acquisition source per tool block input, each paired with an image database
 * controller that may be null, and relays change events from those controllers as one Changed
 * event. MultiImageDbFilmstripSource numbers the sources by their position in the input sequence
 * and subscribes to every non-null controller in its constructor. Dispose removes the same handler
 * from those controllers, so it must be called to detach from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cognex.Filmstrip;
using QuickBuild.Prototyping.Controller.ImageDb;

namespace QuickBuild.Prototyping.ViewModels.Filmstrip
{
    internal class ToolPinFilmstripAcquisitionSource : ImageDbFilmstripAcquisitionSource
    {
        private readonly ToolBlockInputConfig _inputConfig;

        public string PinName => _inputConfig.Name;

        public ToolPinFilmstripAcquisitionSource(ToolBlockInputConfig inputConfig, IImageDbController imageDbController, int index)
            : base(imageDbController, index)
        {
            _inputConfig = inputConfig;
        }
    }

    internal class MultiImageDbFilmstripSource : IDisposable
    {
        public IEnumerable<ToolPinFilmstripAcquisitionSource> Items { get; }

        public event EventHandler Changed;

        private void SourcesOnCollectionChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public MultiImageDbFilmstripSource(IEnumerable<(ToolBlockInputConfig, IImageDbController)> items)
        {
            // The input is enumerated once into an array, so both the sources and the
            // subscriptions come from the same pairs.
            var arr = items.ToArray();
            // The position gives the Port, so the third pair becomes port 2 even when its
            // controller is null.
            Items = arr.Select((item, index) => new ToolPinFilmstripAcquisitionSource(item.Item1, item.Item2, index)).ToArray();

            foreach (var item in arr.Where(i => i.Item2 != null))
            {
                item.Item2.Changed += SourcesOnCollectionChanged;
            }
        }

        public void Dispose()
        {
            foreach (var item in Items.Where(i => i.Idb != null))
            {
                item.Idb.Changed -= SourcesOnCollectionChanged;
            }
        }
    }
}
