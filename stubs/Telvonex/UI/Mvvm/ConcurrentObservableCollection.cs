// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): an observable collection that several threads may change,
// each change made under one lock, with the insert and replace operations the lists of the program use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telvonex.UI.Mvvm
{
    public class ConcurrentObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object sync = new object();

        public ConcurrentObservableCollection()
        {
        }

        public ConcurrentObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public virtual void Replace(T oldItem, T newItem)
        {
            lock (sync)
            {
                var index = IndexOf(oldItem);
                if (index < 0)
                {
                    Add(newItem);
                }
                else
                {
                    this[index] = newItem;
                }
            }
        }

        /// <summary>
        /// Inserts the item among the items after the first one (the lists that use it keep a fixed item first), after the
        /// last whose selected value is not greater than the item's, keeping them ordered by it.
        /// </summary>
        public virtual void AddAfter<TValue>(T item, Func<T, TValue> selector)
        {
            lock (sync)
            {
                var comparer = Comparer<TValue>.Default;
                var value = selector(item);
                var index = Count;
                for (var i = 1; i < Count; i++)
                {
                    if (comparer.Compare(selector(this[i]), value) > 0)
                    {
                        index = i;
                        break;
                    }
                }

                base.InsertItem(index, item);
            }
        }

        public virtual void InsertAfterFirstItem(T item)
        {
            lock (sync)
            {
                base.InsertItem(Count == 0 ? 0 : 1, item);
            }
        }

        protected IList<T> ClearAndReturnItems()
        {
            lock (sync)
            {
                var items = this.ToList();
                base.ClearItems();
                return items;
            }
        }

        protected T RemoveAndReturnItem(int index)
        {
            lock (sync)
            {
                var item = this[index];
                base.RemoveItem(index);
                return item;
            }
        }

        protected T SetAndReturnItem(int index, T item)
        {
            lock (sync)
            {
                var old = this[index];
                base.SetItem(index, item);
                return old;
            }
        }
    }
}
