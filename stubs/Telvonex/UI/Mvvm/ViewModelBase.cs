// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): view-model bases that keep property values and raise change notifications, and the view they are shown in.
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
        UIElement Element { get; }
    }

    public interface IViewModelBase : INotifyPropertyChanged
    {
        IView View { get; set; }

        event EventHandler Unloaded;

        void OnUnloaded();

        /// <summary>Whether every property keeps the rules registered for it.</summary>
        bool Validate();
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

    /// <summary>
    /// Keeps its properties' values and raises their change notifications. Its validators (RegisterValidators) answer
    /// <see cref="IDataErrorInfo"/>, which the views' bindings ask (ValidatesOnDataErrors) and the dialogs' OK waits for.
    /// </summary>
    public abstract class ViewModelBase : IViewModelBase, IDataErrorInfo
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<Validator> validators = new List<Validator>();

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

        protected void Set<T>(T value, [CallerMemberName] string fieldName = null)
        {
            lock (values)
            {
                object old;
                if (values.TryGetValue(fieldName, out old) && Equals(old, value))
                {
                    return;
                }

                values[fieldName] = value;
            }

            RaisePropertyChanged(fieldName);
        }

        /// <summary>The value kept for the property given as () => Property.</summary>
        protected T Property<T>(Expression<Func<T>> property)
        {
            return Get<T>(PropertyName(property.Body));
        }

        /// <summary>Keeps the value of the property given as () => Property and tells of its change.</summary>
        protected void Property<T>(Expression<Func<T>> property, T value)
        {
            Set(value, PropertyName(property.Body));
        }

        /// <summary>Whether every property keeps the rules registered for it.</summary>
        public bool Validate()
        {
            return validators.Select(validator => validator.PropertyName).Distinct().All(name => ErrorOf(name) == null) && OnValidate();
        }

        /// <summary>A view model's own check beyond its properties' rules, asked by Validate.</summary>
        protected virtual bool OnValidate()
        {
            return true;
        }

        protected void NotifyAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        protected void OnPropertiesChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(PropertyName(property.Body));
        }

        /// <summary>The first error of the property's rules, or null.</summary>
        string IDataErrorInfo.this[string columnName]
        {
            get { return ErrorOf(columnName); }
        }

        /// <summary>The first error of any property, or null.</summary>
        string IDataErrorInfo.Error
        {
            get { return validators.Select(validator => validator.PropertyName).Distinct().Select(ErrorOf).FirstOrDefault(error => error != null); }
        }

        /// <summary>The property's value must keep each rule.</summary>
        protected void RegisterValidators<T>(Expression<Func<T>> property, params IValidationRule[] rules)
        {
            RegisterValidators(property, () => true, rules);
        }

        /// <summary>The property's value must keep each rule while <paramref name="isActive"/> is true.</summary>
        protected void RegisterValidators<T>(Expression<Func<T>> property, Func<bool> isActive, params IValidationRule[] rules)
        {
            var getValue = property.Compile();
            var name = PropertyName(property.Body);
            validators.AddRange(rules.Select(rule => new Validator(name, () => getValue(), isActive, rule)));
        }

        private string ErrorOf(string propertyName)
        {
            foreach (var validator in validators.Where(v => v.PropertyName == propertyName && v.IsActive()))
            {
                if (!validator.Rule.Validate(validator.GetValue()))
                {
                    return validator.Rule.ErrorMessage ?? string.Empty;
                }
            }

            return null;
        }

        private static string PropertyName(System.Linq.Expressions.Expression body)
        {
            var unary = body as UnaryExpression;
            var member = (unary != null ? unary.Operand : body) as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("A validated property is given as () => Property.", "property");
            }

            return member.Member.Name;
        }

        private sealed class Validator
        {
            public Validator(string propertyName, Func<object> getValue, Func<bool> isActive, IValidationRule rule)
            {
                PropertyName = propertyName;
                GetValue = getValue;
                IsActive = isActive;
                Rule = rule;
            }

            public string PropertyName { get; }

            public Func<object> GetValue { get; }

            public Func<bool> IsActive { get; }

            public IValidationRule Rule { get; }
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

        /// <summary>Closes the window (a dialog may close with its result instead).</summary>
        public virtual void Close()
        {
            if (CloseCommand != null)
            {
                CloseCommand.Execute(null);
            }
        }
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
        protected DialogViewModelBase()
        {
            var ok = new RelayCommand(Ok, () => string.IsNullOrEmpty(((IDataErrorInfo)this).Error));
            OkCommand = ok;
            PropertyChanged += (sender, e) => ok.RaiseCanExecuteChanged();
        }

        public ICommand DialogResultCommand { get; set; }

        /// <summary>
        /// Closes the dialog with the result true when <see cref="OnOk"/> allows it.
        /// </summary>
        public ICommand OkCommand { get; private set; }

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

        /// <summary>
        /// Gets or sets the window's top edge (NaN: placed by the window).
        /// </summary>
        public double Top
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the window's left edge (NaN: placed by the window).
        /// </summary>
        public double Left
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        protected virtual void ShowHelp()
        {
        }
    }
}

