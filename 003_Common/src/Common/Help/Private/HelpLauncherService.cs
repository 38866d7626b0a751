/*
 * Runs the help viewer on its own STA thread with its own dispatcher. The first ShowHelp builds a
 * view model through the injected factory and starts that thread. Later calls, while the view
 * model is alive, bring the window forward and load the new parameters into it. The view model's
 * Unloaded event clears this state so the next call launches a fresh viewer, and closing the main
 * window closes the help window.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
namespace Common.Help.Private
{

    using Telvonex.Core.Contracts;
    using Telvonex.Themes;
    using Telvonex.UI.Controls.HelpViewer;
    using Telvonex.UI.Mvvm;
    using Telvonex.UI.Themes;

    using Common.Localization;

    internal class HelpLauncherService : IHelpLauncherService
    {
        /// <summary>
        /// A current theme named Dark resolves to .../Themes/Dark.Dialogs.xaml.
        /// </summary>
        private const string ThemesDialogDirectory = @"pack://application:,,,/CameraCompanion;component/Themes/{0}.Dialogs.xaml";

        private readonly ILocalizationService localizationService;
        private readonly IThemeService themeService;
        private readonly Func<HelpDialogParameters, IHelpDialogViewModel> helpDialogProvider;

        private Thread helpThread;
        private Window helpWindow;
        private IHelpDialogViewModel helpDialogViewModel;
        
        public HelpLauncherService(ILocalizationService localizationService, IThemeService themeService, Func<HelpDialogParameters, IHelpDialogViewModel> helpDialogProvider)
        {
            this.localizationService = localizationService;
            this.themeService = themeService;
            this.helpDialogProvider = helpDialogProvider;
        }

        public void ShowHelp(HelpDialogParameters parameters)
        {
            Parameter.RequiresNotNull(parameters);

            // A null view model means no viewer is open, either before the first call or after
            // HelpUnloaded.
            if (this.helpDialogViewModel == null)
            {
                this.LaunchHelpViewer(parameters);
            }
            else
            {
                this.ActivateHelpViewer(parameters);
            }
        }

        private void LaunchHelpViewer(HelpDialogParameters parameters)
        {
            this.helpDialogViewModel = this.helpDialogProvider(parameters);
            this.helpDialogViewModel.Unloaded += this.HelpUnloaded;

            Application.Current.MainWindow.Closing += this.OnApplicationExit;

            this.ShowOnOwnThread<HelpDialog>(this.helpDialogViewModel);
        }

        private void ActivateHelpViewer(HelpDialogParameters parameters)
        {
            var dispatcher = Dispatcher.FromThread(this.helpThread);

            // Dispatcher.FromThread returns null when the help thread has no dispatcher yet; the
            // request, including the new parameters, is then dropped.
            if (dispatcher != null)
            {
                // The window belongs to the help thread, so activation is queued on that thread's
                // dispatcher.
                dispatcher.BeginInvoke(new Action(() => this.helpWindow.Activate()));
                this.helpDialogViewModel.Load(parameters);
            }
        }

        private void HelpUnloaded(object sender, EventArgs e)
        {
            this.UnsubscribeToMainWindowClosing();

            this.helpDialogViewModel.Unloaded -= this.HelpUnloaded;
            this.helpDialogViewModel = null;
        }

        private void UnsubscribeToMainWindowClosing()
        {
            if (Application.Current != null)
            {
                // Queued on the application dispatcher so the main window's event is changed on
                // the thread that owns it; the null checks cover shutdown, when the application or
                // its main window may already be gone.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Application.Current.MainWindow != null)
                    {
                        Application.Current.MainWindow.Closing -= this.OnApplicationExit;
                    }
                }));
            }
        }

        private void OnApplicationExit(object sender, CancelEventArgs cancelEventArgs)
        {
            this.CloseHelpViewer();
        }

        private void CloseHelpViewer()
        {
            var dispatcher = Dispatcher.FromThread(this.helpThread);

            if (dispatcher != null)
            {
                // Close is marshalled to the help thread, which owns the window.
                dispatcher.BeginInvoke(new Action(() => this.helpWindow.Close()));
            }
        }

        private void ShowOnOwnThread<TWindow>(IWindowViewModelBase viewModel) where TWindow : Window, new()
        {
            Parameter.RequiresNotNull(viewModel);

            this.helpThread = new Thread(() =>
            {
                this.InitializeLanguageSettings();

                HelpViewerResourcesExtension.SetTheme(new Uri(string.Format(CultureInfo.InvariantCulture, ThemesDialogDirectory, this.themeService.CurrentTheme)));

                this.helpWindow = new TWindow { DataContext = viewModel };

                viewModel.CloseCommand = new RelayCommand(this.helpWindow.Close);

                this.helpWindow.Show();
                // Shutting the dispatcher down on unload makes Dispatcher.Run below return, so the
                // thread ends with its window.
                this.helpWindow.Unloaded += (sender, e) => this.helpWindow.Dispatcher.InvokeShutdown();

                Dispatcher.Run();
            });

            // WPF windows need an STA thread, and the apartment state must be set before Start.
            this.helpThread.SetApartmentState(ApartmentState.STA);
            this.helpThread.Start();
        }

        private void InitializeLanguageSettings()
        {
            // Culture is per thread, so the help thread gets a copy of the current culture by
            // LCID, with native digit substitution off and a Gregorian calendar.
            var culture = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID)
                              {
                                  NumberFormat = { DigitSubstitution = DigitShapes.None },
                                  DateTimeFormat = { Calendar = new GregorianCalendar() }
                              };

            Thread.CurrentThread.CurrentCulture = culture;

            // The language code must be 'de-de' for example
            var languageCode = this.localizationService.GetCurrentLanguageCode();
            // The UI culture follows the localization service's current language code, the same
            // source LocalizationInitializer uses for the main thread.
            var currentUiCulture = CultureInfo.GetCultureInfo(languageCode);
            Thread.CurrentThread.CurrentUICulture = currentUiCulture;
        }
    }
}
