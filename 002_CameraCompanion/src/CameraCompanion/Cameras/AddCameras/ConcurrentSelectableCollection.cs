/*
 * Keeps every item that is in the collection subscribed to its own IsSelectedChanged event, and
 * re-raises each change as one SelectionChanged event with the collection as sender and the
 * changed item attached. Each public and protected path that adds an item subscribes to it before
 * handing it to the base collection. Each path that removes an item unsubscribes whatever item the
 * base hands back. The handler therefore stays attached exactly while an item is held.
 */
using Telvonex.UI.Mvvm;
using System.Collections.Generic;

namespace CameraCompanion.Cameras.AddCameras
{
    public class ConcurrentSelectableCollection<T> :
    ConcurrentObservableCollection<T> where T : class, ISelectable
    {
        public ConcurrentSelectableCollection()
        {
        }

        public ConcurrentSelectableCollection(IEnumerable<T> collection)
            : base(collection)
        {
            // Items passed to this constructor are subscribed after the base constructor has taken
            // them, so the same sequence is enumerated twice and must yield the same items both
            // times.
            foreach (var item in collection)
            {
                item.IsSelectedChanged += OnIsSelectedChanged;
            }
        }

        public event System.EventHandler<SelectionStateChangedEventArgs> SelectionChanged;

        public override void Replace(T oldItem, T newItem)
        {
            // The old item is detached and the new one attached before the base swap, so a
            // selection change on the outgoing item no longer reaches SelectionChanged.
            oldItem.IsSelectedChanged -= OnIsSelectedChanged;
            newItem.IsSelectedChanged += OnIsSelectedChanged;

            base.Replace(oldItem, newItem);
        }

        public void Add(T item)
        {
            item.IsSelectedChanged += OnIsSelectedChanged;

            base.Add(item);
        }

        public override void AddAfter<TValue>(T item, System.Func<T, TValue> selector)
        {
            item.IsSelectedChanged += OnIsSelectedChanged;

            base.AddAfter(item, selector);
        }

        public override void InsertAfterFirstItem(T item)
        {
            item.IsSelectedChanged += OnIsSelectedChanged;

            base.InsertAfterFirstItem(item);
        }

        protected override void ClearItems()
        {
            // ClearAndReturnItems is used instead of base.ClearItems because it hands back the
            // removed items, which are still needed here to detach the handler from each one.
            foreach (var item in ClearAndReturnItems())
            {
                item.IsSelectedChanged -= OnIsSelectedChanged;
            }
        }

        protected override void InsertItem(int index, T item)
        {
            item.IsSelectedChanged += OnIsSelectedChanged;

            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // RemoveAndReturnItem both removes the item and returns that instance, which is needed
            // to unsubscribe it; base.RemoveItem is not called.
            var removed = RemoveAndReturnItem(index);
            removed.IsSelectedChanged -= OnIsSelectedChanged;
        }

        protected override void SetItem(int index, T item)
        {
            item.IsSelectedChanged += OnIsSelectedChanged;

            var removed = SetAndReturnItem(index, item);
            // When SetAndReturnItem returns no previous item, there is nothing to detach and only
            // the new item's subscription remains.
            if (removed != null)
            {
                removed.IsSelectedChanged -= OnIsSelectedChanged;
            }
        }

        /// <summary>
        /// The sender is cast to ISelectable and passed on as the changed item, so the event must
        /// come from the item itself; the action from the item's event is copied unchanged.
        /// </summary>
        protected virtual void OnIsSelectedChanged(object sender, SelectedStateChangedEventArgs e)
        {
            SelectionStateChangedEventArgs eventArgs = new SelectionStateChangedEventArgs(
                e.Action,
                (ISelectable)sender);
            RaiseEvent(SelectionChanged, eventArgs);
        }

        private void RaiseEvent<TEventArgs>(System.EventHandler<TEventArgs> handler, TEventArgs e)
        where TEventArgs : System.EventArgs
        {
            // The handler is null when nobody has subscribed to SelectionChanged, and in that case
            // the change is dropped silently.
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
