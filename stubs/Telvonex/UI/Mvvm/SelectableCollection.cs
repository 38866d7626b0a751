// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): a list of selectable items that tells which are selected
// and raises an event when one is selected or deselected.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Telvonex.UI.Mvvm
{
    public class SelectableCollection<T> : ObservableCollection<T> where T : ISelectable
    {
        public SelectableCollection()
        {
        }

        public SelectableCollection(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public event EventHandler<SelectionStateChangedEventArgs> SelectionChanged;

        public IEnumerable<T> SelectedItems => this.Where(item => item.IsSelected).ToList();

        public int CountSelected => this.Count(item => item.IsSelected);

        /// <summary>
        /// Adds the items at the end, in their order.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }


        protected override void InsertItem(int index, T item)
        {
            item.IsSelectedChanged += OnIsSelectedChanged;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].IsSelectedChanged -= OnIsSelectedChanged;
            item.IsSelectedChanged += OnIsSelectedChanged;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].IsSelectedChanged -= OnIsSelectedChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.IsSelectedChanged -= OnIsSelectedChanged;
            }

            base.ClearItems();
        }

        private void OnIsSelectedChanged(object sender, SelectedStateChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, new SelectionStateChangedEventArgs(e.Action, (ISelectable)sender));
        }
    }
}
