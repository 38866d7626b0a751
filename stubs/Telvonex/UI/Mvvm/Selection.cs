// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): selectable and filterable items of a list, and the events
// they raise when they are selected or deselected.
using System;

namespace Telvonex.UI.Mvvm
{
    public enum SelectionAction
    {
        Select,
        Deselect,

        // The same actions by the names other callers use.
        Selected = Select,
        Deselected = Deselect
    }

    public class SelectedStateChangedEventArgs : EventArgs
    {
        public SelectedStateChangedEventArgs(SelectionAction action)
        {
            Action = action;
        }

        public SelectionAction Action { get; private set; }
    }

    public class SelectionStateChangedEventArgs : EventArgs
    {
        public SelectionStateChangedEventArgs(SelectionAction action, ISelectable item)
        {
            Action = action;
            Item = item;
        }

        public SelectionAction Action { get; private set; }

        public ISelectable Item { get; private set; }

        public ISelectable SelectableItem => Item;
    }

    public interface ISelectable
    {
        event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged;

        bool IsSelected { get; set; }
    }

    public interface IFilterable
    {
        object[] GetFilterableObjects();
    }

    public abstract class SelectableItemViewModelBase : ViewModelBase, ISelectable
    {
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged;

        public virtual bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                if (Get<bool>() == value)
                {
                    return;
                }

                Set(value);
                var handler = IsSelectedChanged;
                if (handler != null)
                {
                    handler(this, new SelectedStateChangedEventArgs(value ? SelectionAction.Select : SelectionAction.Deselect));
                }
            }
        }

        public bool IsReadOnly
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
    }
}
