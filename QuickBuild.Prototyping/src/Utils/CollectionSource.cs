/*
 * Mirrors a source collection into a DynamicData SourceList. It copies the current items once,
 * then replays each insert, remove, move and clear event at the same indices. Events are handled
 * from construction until Dispose detaches them, and the SourceList keeps its contents after that.
 */
using System;
using Cognex.Rbbt;
using DynamicData;

namespace QuickBuild.Prototyping.Utils
{
    /// <summary>
    /// Provides an observable collection derived from a Cognex.Rbbt.ICollection.
    /// </summary>
    public class CollectionSource<T> : IDisposable
    {
        private readonly ICollection<T> _source;

        public CollectionSource(ICollection<T> source)
        {
            _source = source;
            _source.InsertedItem += Items_InsertedItem;
            _source.RemovedItem += Items_RemovedItem;
            _source.Cleared += Items_Cleared;
            _source.MovedItem += Items_MovedItem;

            foreach (var item in source)
            {
                SourceList.Add(item);
            }
        }

        /// <summary>
        /// Property initializers run before the constructor body, so the list already exists when
        /// the initial copy adds to it.
        /// </summary>
        public SourceList<T> SourceList { get; } = new SourceList<T>();

        public void Dispose()
        {
            _source.InsertedItem -= Items_InsertedItem;
            _source.RemovedItem -= Items_RemovedItem;
            _source.Cleared -= Items_Cleared;
            _source.MovedItem -= Items_MovedItem;
        }

        private void Items_Cleared(object sender, EventArgs e)
        {
            SourceList.Clear();
        }

        private void Items_InsertedItem(object sender, CollectionInsertEventArgs<T> e)
        {
            // Replaying by index works because the initial copy puts the list in the same order as
            // the source.
            SourceList.Insert(e.Index, e.Value);
        }

        private void Items_MovedItem(object sender, CollectionMoveEventArgs e)
        {
            SourceList.Move(e.FromIndex, e.ToIndex);
        }

        private void Items_RemovedItem(object sender, CollectionRemoveEventArgs<T> e)
        {
            SourceList.RemoveAt(e.Index);
        }
    }
}
