// Stand-in for an outside vision library that no registry serves: collections that report their changes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cognex.Rbbt
{
    public interface ICollection<T> : IEnumerable<T>
    {
        event EventHandler<CollectionInsertEventArgs<T>> InsertedItem;
        event EventHandler<CollectionRemoveEventArgs<T>> RemovedItem;
        event EventHandler Cleared;
        event EventHandler<CollectionMoveEventArgs> MovedItem;
    }

    public class CollectionInsertEventArgs<T> : EventArgs
    {
        public CollectionInsertEventArgs(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }
        public T Value { get; }
    }

    public class CollectionRemoveEventArgs<T> : EventArgs
    {
        public CollectionRemoveEventArgs(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }
        public T Value { get; }
    }

    public class CollectionMoveEventArgs : EventArgs
    {
        public CollectionMoveEventArgs(int fromIndex, int toIndex)
        {
            FromIndex = fromIndex;
            ToIndex = toIndex;
        }

        public int FromIndex { get; }
        public int ToIndex { get; }
    }
}

namespace Cognex.Rbbt.Core
{
    /// <summary>
    /// A list that raises an event for each insert, remove, clear and move.
    /// </summary>
    public class EventList<T> : Cognex.Rbbt.ICollection<T>
    {
        private readonly List<T> _items = new List<T>();

        public event EventHandler<Cognex.Rbbt.CollectionInsertEventArgs<T>> InsertedItem;
        public event EventHandler<Cognex.Rbbt.CollectionRemoveEventArgs<T>> RemovedItem;
        public event EventHandler Cleared;
        public event EventHandler<Cognex.Rbbt.CollectionMoveEventArgs> MovedItem;

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public int IndexOf(T item) => _items.IndexOf(item);

        public void Add(T item) => Insert(_items.Count, item);

        public virtual void Insert(int index, T item)
        {
            _items.Insert(index, item);
            InsertedItem?.Invoke(this, new Cognex.Rbbt.CollectionInsertEventArgs<T>(index, item));
        }

        public virtual void RemoveAt(int index)
        {
            var item = _items[index];
            _items.RemoveAt(index);
            RemovedItem?.Invoke(this, new Cognex.Rbbt.CollectionRemoveEventArgs<T>(index, item));
        }

        public void Clear()
        {
            _items.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        public void Move(int fromIndex, int toIndex)
        {
            var item = _items[fromIndex];
            _items.RemoveAt(fromIndex);
            _items.Insert(toIndex, item);
            MovedItem?.Invoke(this, new Cognex.Rbbt.CollectionMoveEventArgs(fromIndex, toIndex));
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
