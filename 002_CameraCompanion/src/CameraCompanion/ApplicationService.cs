/*
 * Runs the application's start and stop sequence around the main window. The constructor builds
 * the content selector from the injected main view model. Start stores the arguments, initializes
 * the tray icon, sets the window's initial content and only then shows MainWindow with that view
 * model. Stop saves the window geometry into a setting, lets the current dispatcher run its queued
 * higher-priority work, and hides the tray icon last.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.ApplicationWindow;
using CameraCompanion.Common.UI.ConsistentDialogs;
using CameraCompanion.Components.Startup;
using CameraCompanion.ApplicationWindow.Private;

namespace CameraCompanion
{
    internal interface IApplicationService
    {
        void Start(IEnumerable<string> applicationArguments);
        void Stop();
    }
    public class ApplicationService : IApplicationService
    {
        private readonly IViewService viewService;
        private readonly IMainWindowViewModel mainViewModel;
        private readonly IContentSelector contentSelector;
        private readonly IMainWindowPropertiesSetting mainWindowPropertiesSetting;
        private readonly ITrayIconService trayIconService;
        private readonly IApplicationArgumentsService applicationArgumentsService;

        public ApplicationService(IViewService viewService,
            IMainWindowViewModel mainViewModel,
            IMainWindowPropertiesSetting mainWindowPropertiesSetting,
            ITrayIconService trayIconService,
            IApplicationArgumentsService applicationArgumentsService, Func<IMainWindowViewModel, IContentSelector> contentSelectorProvider)
        {
            this.viewService = viewService;
            this.mainViewModel = mainViewModel;
            this.mainWindowPropertiesSetting = mainWindowPropertiesSetting;
            this.trayIconService = trayIconService;
            this.applicationArgumentsService = applicationArgumentsService;
            
            // The provider receives this service's main view model, so the selector is tied to the
            // same view model that Start fills and shows.
            contentSelector = contentSelectorProvider.Invoke(this.mainViewModel);
        }


        public void Start(IEnumerable<string> applicationArguments)
        {
            // The guard runs first; string.Join below would throw on a null sequence anyway.
            applicationArguments.RequiresNotNull("applicationArguments");

            Log.Info("Starting with arguments: {0}", string.Join(" ", applicationArguments));
            
            applicationArgumentsService.ApplicationArguments = applicationArguments;  

            Log.Info("Initializing tray icon service");                      
            
            trayIconService.Init();                        

            // Content is assigned before the window is shown, so the window opens on the initial
            // content rather than empty.
            mainViewModel.CurrentContent = contentSelector.InitialContent;
            
            Log.Info("Showing Main Window");                
            // The window is shown with the same view model whose content was just set.
            viewService.Show<MainWindow>(mainViewModel);

            Log.Info("Application started");
        }

        public void Stop()
        {
            Log.Info("Save window properties");
            // Geometry is saved first, while the view model still holds the window's last values.
            SaveMainWindowProperties();
            
            // Dispatcher.Invoke returns only after the delegate runs, and at Background priority
            // any queued operations of higher priority run before it, so pending UI work drains
            // before the tray icon is hidden.
            Dispatcher.CurrentDispatcher.Invoke(() => { Log.Info("End UI thread"); }, DispatcherPriority.Background);

            Log.Info("Hide application tray icon");            
            HideTrayIcon();            
        }

        private void HideTrayIcon()
        {
            Log.Info("Hide tray icons");            
            trayIconService.Hide();
        }   

        private void SaveMainWindowProperties()
        {
            Log.Info("Saving the main window properties of the main window.");
 
            // A new object replaces Value rather than editing the old one; State is stored as a
            // string through the converter. For a maximized window, Height and Width still hold
            // the last Normal size, because MainWindowViewModel drops size changes outside the
            // Normal state.
            mainWindowPropertiesSetting.Value = new WindowPropertiesSerializable
                                                    {
                                                        State =
                                                            WindowStateConverter.ToStringFromWindowState(
                                                                mainViewModel.State),
                                                        Height = mainViewModel.Height,
                                                        Width = mainViewModel.Width,
                                                        Left = mainViewModel.Left,
                                                        Top = mainViewModel.Top
                                                    };

            // Values are read back from the setting, so the log shows what Value returns after the
            // assignment.
            Log.Info("Done saving window properties, State:{0}, Height:{1}, Width:{2}, Left:{3}, Top:{4}",
                     mainWindowPropertiesSetting.Value.State,
                     mainWindowPropertiesSetting.Value.Height,
                     mainWindowPropertiesSetting.Value.Width,
                     mainWindowPropertiesSetting.Value.Left,
                     mainWindowPropertiesSetting.Value.Top);
        }
       
    }
}
