// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): a command that runs an action, and one that runs an asynchronous action.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Telvonex.UI.Mvvm
{
    public class RelayCommand : ICommand, IRequeryableCommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(parameter => execute(), canExecute == null ? null : parameter => canExecute())
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
            RelayCommands.Add(this);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Telvonex.UI.Mvvm
{
    public class RelayCommand<T> : ICommand, IRequeryableCommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
            RelayCommands.Add(this);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Telvonex.UI.Mvvm
{
    /// <summary>
    /// A command that runs an asynchronous action (with or without the command's parameter).
    /// </summary>
    public class RelayCommandAsync : ICommand, IRequeryableCommand
    {
        private readonly Func<object, Task> execute;
        private readonly Func<bool> canExecute;

        public RelayCommandAsync(Func<Task> execute, Func<bool> canExecute = null)
            : this(parameter => execute(), canExecute)
        {
        }

        public RelayCommandAsync(Func<object, Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
            RelayCommands.Add(this);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public Task ExecuteAsync(object parameter)
        {
            return execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Telvonex.UI.Mvvm
{
    internal interface IRequeryableCommand
    {
        void RaiseCanExecuteChanged();
    }

    /// <summary>The relay commands alive (held weakly), for <see cref="ICommandManagerService.InvalidateRequerySuggested"/>.</summary>
    internal static class RelayCommands
    {
        private static readonly List<WeakReference<IRequeryableCommand>> Commands = new List<WeakReference<IRequeryableCommand>>();

        public static void Add(IRequeryableCommand command)
        {
            lock (Commands)
            {
                Commands.Add(new WeakReference<IRequeryableCommand>(command));
            }
        }

        public static void RaiseCanExecuteChanged()
        {
            var alive = new List<IRequeryableCommand>();
            lock (Commands)
            {
                Commands.RemoveAll(reference => !reference.TryGetTarget(out _));
                foreach (var reference in Commands)
                {
                    if (reference.TryGetTarget(out var command))
                    {
                        alive.Add(command);
                    }
                }
            }

            foreach (var command in alive)
            {
                command.RaiseCanExecuteChanged();
            }
        }
    }
}
