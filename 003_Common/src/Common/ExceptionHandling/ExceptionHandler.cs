/*
 * Routes unhandled exceptions from the WPF dispatcher, the app domain, the FailOnFaulted task
 * event and unobserved tasks into one logging path, and exposes FailFast for code that must stop
 * the process. An error is logged, then either breaks into an attached debugger or is shown in a
 * message box. The two task sources and FailFast then also end the process with
 * Environment.FailFast. Static flags carry state across calls: hasFailed lets only the first error
 * through, and hasDisplayedErrorMessageBox allows one dialog.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
namespace Common.ExceptionHandling
{

    using Telvonex.Core.Logging;

    using Properties;

    /// <summary>
    /// A static class for handling uncaught exceptions from the application.
    /// </summary>
    public static class ExceptionHandler
    {
        private static bool hasDisplayedErrorMessageBox;
        /// <summary>
        /// Set by the first HandleException call and never reset, so later errors skip logging and
        /// the dialog; the fail-fast paths still terminate.
        /// </summary>
        private static bool hasFailed;

        /// <summary>
        /// Install the handler that will recover from unhandled exceptions.
        /// </summary>
        public static void InstallExceptionHandler()
        {
            // Application.Current is dereferenced, so this must run after the WPF Application
            // exists; calling it again adds every handler a second time.
            Application.Current.DispatcherUnhandledException += DispatcherException;
            AppDomain.CurrentDomain.UnhandledException += DomainException;
            FailOnFaultedTaskExtensions.FailOnFaultedTask += TaskFailOnFaulted;
            TaskScheduler.UnobservedTaskException += HandleUnobservedTaskException;
        }

        /// <summary>
        /// Managed way to fail fast
        /// </summary>
        /// <param name="errorMessage">
        /// Error message to log
        /// </param>
        /// <param name="fatalException">
        /// Exception causing the issue (if any)
        /// </param>
        public static void FailFast(string errorMessage, Exception fatalException)
        {
            LogErrorAndFailFast(errorMessage, fatalException);
        }

        private static void HandleUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogErrorAndFailFast("Unhandled task exception", e.Exception);
        }

        private static void TaskFailOnFaulted(object sender, FailOnFaultedTaskEventArgs e)
        {
            LogErrorAndFailFast("TaskFailOnFaulted", e.FaultedTask.Exception);
        }

        private static void DomainException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object; a non-Exception value becomes null, so only the
            // message and version are logged.
            HandleException("Unhandled app domain exception", e.ExceptionObject as Exception);
        }

        private static void DispatcherException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandleException("DispatcherException", e.Exception);
        }

        private static void LogErrorAndFailFast(string errorMessage, Exception exception)
        {
            HandleException(errorMessage, exception);
            // Runs after HandleException returns, so when a dialog is shown the process ends only
            // once the user closes it.
            Environment.FailFast(errorMessage, exception);
        }

        private static void HandleException(string errorMessage, Exception exception)
        {
            if (hasFailed)
            {
                return;
            }

            hasFailed = true;

            LogCompleteException(errorMessage, exception);

            if (Debugger.IsAttached)
            {
                Debugger.Break();
                return;
            }

            Dispatcher dispatcher = GetApplicationDispatcher();
            // The dialog must run on the dispatcher's thread; Invoke is synchronous, so a
            // background caller waits until the box is dismissed.
            if (dispatcher.CheckAccess())
            {
                ShowErrorMessageBox();
            }
            else
            {
                dispatcher.Invoke(ShowErrorMessageBox);
            }
        }

        private static void LogCompleteException(string errorMessage, Exception exception)
        {
            Log.Fatal("{0} {1}, {2}", errorMessage, GetProductVersion(), exception);

            if (exception != null)
            {
                // The first pass logs the outer exception itself again, then the loop follows
                // InnerException until it is null.
                while (exception != null)
                {
                    Log.Fatal("Inner exception was: {0}", exception);

                    var reflectionTypeLoadException = exception as ReflectionTypeLoadException;
                    if (reflectionTypeLoadException != null)
                    {
                        // Type-load failures are kept in LoaderExceptions rather than in
                        // InnerException, so they are logged separately.
                        foreach (var loaderException in reflectionTypeLoadException.LoaderExceptions)
                        {
                            Log.Fatal("Loader exception:" + loaderException);
                        }
                    }

                    exception = exception.InnerException;
                }
            }
        }

        private static void ShowErrorMessageBox()
        {
            if (!hasDisplayedErrorMessageBox)
            {
                hasDisplayedErrorMessageBox = true;
                var message = Properties.Resources.UnhandledExceptionMessage.FormatUI(AppDomain.CurrentDomain.FriendlyName);

                Window mainWindow = Application.Current?.MainWindow;

                if (mainWindow != null)
                {
                    MessageBox.Show(
                        mainWindow,
                        message,
                        Properties.Resources.UnhandledExceptionTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show(
                        message,
                        Properties.Resources.UnhandledExceptionTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
            }
        }

        private static Dispatcher GetApplicationDispatcher()
        {
            // Without an Application, Dispatcher.CurrentDispatcher gives the calling thread's
            // dispatcher, so CheckAccess succeeds and the box is shown inline.
            return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
        }

        private static string GetProductVersion()
        {
            // GetEntryAssembly can be null when no managed entry point started the process, hence
            // the fallback.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
        }
    }
}
