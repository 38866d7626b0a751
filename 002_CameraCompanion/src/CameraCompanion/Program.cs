/*
 * Entry point that shows a splash screen, sets up logging, builds the Autofac container and
 * applies the localized culture before creating the WPF application. It then installs the
 * exception handler, holds a named mutex, publishes the container to the service resolver,
 * initialises themes and resolves the application service before running the message loop. If
 * localization fails, the method returns before any application object is created. The theme
 * service is kept in a static field so the ThemeChanged handler can read the current theme when
 * rebuilding the application resources.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Autofac;
using Telvonex.Core.Logging;
using Telvonex.UI.ResourceCache;
using CameraCompanion.ApplicationStartup;
using Common.DependencyInjection;
using Common.ExceptionHandling;
using Common.Localization;

namespace CameraCompanion
{
    using System.Globalization;
    using System.Windows;
    using Telvonex.Themes;
    using Telvonex.Themes.ThemeImage;

    internal static class Program
    {
        private const string ThemesDirectory = "pack://application:,,,/CameraCompanion;component/Themes/{0}.xaml";
        private const string SplashScreenPath = "Themes/Light/Resources/SplashScreen.png";
        private const string CameraCompanionProcessMutexGuid = @"Global\2260B086-B38E-48A7-BBE2-DFD7F0EC6999_CameraCompanion";
        private static IThemeService themeService;

        [STAThread]
        internal static void Main()
        {
            var splash = new SplashScreen(SplashScreenPath);
            splash.Show(false, false);
            // Names the thread from its managed id, for example "1_UIThread" for id 1.
            Thread.CurrentThread.Name = Thread.CurrentThread.ManagedThreadId + "_UIThread";
            LoggingConfigurator.InitializeLog4Net();
            Log.Info("Startup path: {0}", Assembly.GetEntryAssembly().Location);
            var container = BuildApplication();

            Log.Info("Run localization");
            if (!container.Resolve<ILocalizationInitializer>().SetCurrentLanguage(Thread.CurrentThread))
            {
                Log.Warn("Closing app since localization error");
                return;
            }

            // Both resource classes follow the UI culture that the localization step set on this
            // thread.
            Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;
            global::Common.Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;

            Log.Info("Creating App");
            var app = new App();

            Log.Info("Install Exception handler");
            ExceptionHandler.InstallExceptionHandler();

            Log.Info("Create mutex");
            using (SafeCreateMutex())
            {
                ServiceResolver.SetContainer(container);
                InitTheme(container);
                Log.Info("Resolve application service");
                // Assigned before Run because App.OnStartup calls Start on this service.
                app.ApplicationService = container.Resolve<IApplicationService>();
                using (new WpfBindingErrorTraceListener())
                {
                    Log.Info("Closing splash");
                    // The splash fades out over 300 milliseconds just before the message loop
                    // starts.
                    splash.Close(TimeSpan.FromMilliseconds(300));
                    Log.Info("Run application");
                    app.Run();
                    Log.Info("Run application - done");
                }
            }
        }

        private static IContainer BuildApplication()
        {
            try
            {
                Log.Info("Create container builder");
                var container = new ContainerBuilder();

                Log.Info("Register CameraCompanion module");
                container.RegisterModule(new CameraCompanionModule());

                Log.Info("Build CameraCompanion container");

                return container.Build();
            }
            catch (Exception ex)
            {
                ExceptionHandler.FailFast("Could not create container", ex);
                // FailFast is followed by a rethrow so every path of the method ends in a return
                // or a throw.
                throw;
            }
        }

        private static Mutex SafeCreateMutex()
        {
            try
            {
                return new Mutex(false, CameraCompanionProcessMutexGuid);
            }
            catch (IOException ex)
            {
                Log.Error("Could not create mutex {0}", ex);
                // Falls back to an unnamed mutex so the caller's using block still receives a
                // disposable object.
                return new Mutex();
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("Could not create mutex {0}", ex);
                return new Mutex();
            }
            catch (WaitHandleCannotBeOpenedException ex)
            {
                Log.Error("Could not create mutex {0}", ex);
                return new Mutex();
            }
        }

        private static void InitTheme(IContainer container)
        {
            var resolver = container.Resolve<Func<string, IThemeImageCache>>();
            var createThemeServiceFunc = container.Resolve<Func<IThemeImageCache, IThemeService>>();
            themeService = createThemeServiceFunc(resolver("CameraCompanion"));
            // Subscribed before CurrentTheme is set so a change raised by that assignment reaches
            // HandleThemeChanged.
            themeService.ThemeChanged += HandleThemeChanged;
            themeService.Init(new[] { "Light", "Blue" });
            themeService.CurrentTheme = "Light";
            DialogResourcesExtension.SetTheme(new Uri(ThemesDirectory.FormatUI("Light.Dialogs")));
            // Runs after the theme is chosen and the dialog theme URI is set.
            container.Resolve<IResourceCacheBuilder>().BuildCache();
        }

        private static void HandleThemeChanged(object sender, EventArgs e)
        {
            // Replaces the whole application resource dictionary with the one for the current
            // theme.
            Application.Current.Resources =
                new ResourceDictionary
                    {
                        Source =
                            new Uri(
                                string.Format(CultureInfo.InvariantCulture, ThemesDirectory, themeService.CurrentTheme))
                    };
        }
    }
}
