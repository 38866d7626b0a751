// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): view-model bases that keep property values and raise change notifications, and the view they are shown in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Telvonex.UI.Mvvm
{
    public interface IView
    {
        DependencyObject Element { get; }
    }

    public interface IViewModelBase : INotifyPropertyChanged
    {
        IView View { get; set; }

        event EventHandler Unloaded;
    }

    public interface IWindowViewModelBase : IViewModelBase
    {
        ICommand CloseCommand { get; set; }
    }

    public interface IDialogViewModelBase : IWindowViewModelBase
    {
        ICommand DialogResultCommand { get; set; }
    }

    public interface IExtendedDialogViewModelBase : IDialogViewModelBase
    {
    }

    public abstract class ViewModelBase : IViewModelBase
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public IView View { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Unloaded;

        public virtual Task OnLoadedAsync()
        {
            return Task.CompletedTask;
        }

        public virtual void OnUnloaded()
        {
            var handler = Unloaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected T Get<T>([CallerMemberName] string propertyName = null)
        {
            lock (values)
            {
                object value;
                return values.TryGetValue(propertyName, out value) ? (T)value : default(T);
            }
        }

        protected void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            lock (values)
            {
                object old;
                if (values.TryGetValue(propertyName, out old) && Equals(old, value))
                {
                    return;
                }

                values[propertyName] = value;
            }

            RaisePropertyChanged(propertyName);
        }

        protected void NotifyAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public abstract class WindowViewModelBase : ViewModelBase, IWindowViewModelBase
    {
        public ICommand CloseCommand { get; set; }
    }

    public abstract class ExtendedWindowViewModelBase : WindowViewModelBase
    {
        protected ExtendedWindowViewModelBase()
        {
            HelpCommand = new RelayCommand(ShowHelp);
        }

        public ICommand HelpCommand { get; private set; }

        public virtual Visibility HelpVisibility
        {
            get { return Visibility.Visible; }
        }

        public virtual Visibility CloseVisibility
        {
            get { return Visibility.Visible; }
        }

        public WindowState State
        {
            get { return Get<WindowState>(); }
            set { Set(value); }
        }

        protected virtual void ShowHelp()
        {
        }
    }

    public abstract class DialogViewModelBase : WindowViewModelBase, IDialogViewModelBase
    {
        public ICommand DialogResultCommand { get; set; }
    }

    /// <summary>
    /// A dialog (its result command closes it with a result) with the help and close buttons and state of an extended window.
    /// </summary>
    public abstract class ExtendedDialogViewModelBase : DialogViewModelBase, IExtendedDialogViewModelBase
    {
        protected ExtendedDialogViewModelBase()
        {
            HelpCommand = new RelayCommand(ShowHelp);
        }

        public ICommand HelpCommand { get; private set; }

        public virtual Visibility HelpVisibility
        {
            get { return Visibility.Visible; }
        }

        public virtual Visibility CloseVisibility
        {
            get { return Visibility.Visible; }
        }

        public WindowState State
        {
            get { return Get<WindowState>(); }
            set { Set(value); }
        }

        protected virtual void ShowHelp()
        {
        }
    }
}
