// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): view-model bases and the view they are shown in.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telvonex.UI.Mvvm
{
    public interface IView
    {
        DependencyObject Element { get; }
    }

    public interface IViewModelBase
    {
        IView View { get; set; }

        event EventHandler Unloaded;
    }

    public interface IWindowViewModelBase : IViewModelBase
    {
        ICommand CloseCommand { get; set; }
    }

    public abstract class ViewModelBase : IViewModelBase
    {
        public IView View { get; set; }

        public event EventHandler Unloaded;

        public virtual void OnUnloaded()
        {
            var handler = Unloaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public abstract class WindowViewModelBase : ViewModelBase, IWindowViewModelBase
    {
        public ICommand CloseCommand { get; set; }
    }

    public abstract class ExtendedDialogViewModelBase : WindowViewModelBase
    {
        protected ExtendedDialogViewModelBase()
        {
            HelpCommand = new RelayCommand(ShowHelp);
        }

        public ICommand HelpCommand { get; private set; }

        protected virtual void ShowHelp()
        {
        }
    }
}
