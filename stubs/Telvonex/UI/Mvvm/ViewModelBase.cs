// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): view-model bases that keep property values and raise change notifications, check the values of properties with registered validation rules, and the view they are shown in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm.Validation;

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

    public abstract class ViewModelBase : IViewModelBase, IDataErrorInfo
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, Validator> validators = new Dictionary<string, Validator>();

        public IView View { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Unloaded;

        public virtual Task OnLoadedAsync()
        {
            OnLoaded();
            return Task.CompletedTask;
        }

        public virtual void OnLoaded()
        {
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

        protected void OnPropertiesChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(NameOf(property));
        }

        /// <summary>
        /// Checks the value of a property with the rules: a view bound to it shows the message of the first rule it breaks.
        /// </summary>
        protected void RegisterValidators<T>(Expression<Func<T>> property, params IValidationRule[] rules)
        {
            var value = property.Compile();
            validators[NameOf(property)] = new Validator(() => value(), rules);
        }

        string IDataErrorInfo.Error
        {
            get { return string.Empty; }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                Validator validator;
                if (columnName == null || !validators.TryGetValue(columnName, out validator))
                {
                    return null;
                }

                var value = validator.Value();
                var broken = validator.Rules.FirstOrDefault(rule => !rule.Validate(value));
                return broken == null ? null : broken.ErrorMessage;
            }
        }

        private static string NameOf(LambdaExpression property)
        {
            var body = property.Body is UnaryExpression ? ((UnaryExpression)property.Body).Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }

        private class Validator
        {
            public Validator(Func<object> value, IValidationRule[] rules)
            {
                Value = value;
                Rules = rules;
            }

            public Func<object> Value { get; private set; }

            public IValidationRule[] Rules { get; private set; }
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
            OkCommand = new RelayCommand(Ok);
        }

        public ICommand HelpCommand { get; private set; }

        /// <summary>
        /// Closes the dialog with the result true when <see cref="OnOk"/> allows it.
        /// </summary>
        public ICommand OkCommand { get; private set; }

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

        protected virtual bool OnOk()
        {
            return true;
        }

        private void Ok()
        {
            if (OnOk() && DialogResultCommand != null)
            {
                DialogResultCommand.Execute(true);
            }
        }
    }
}
