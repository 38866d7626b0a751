/*
 * Starts the application's background services at launch in a fixed sequence and logs each step.
 * The constructor only stores injected dependencies. StartServices first sets the global
 * digest-authentication flag, then enables the remote-access proxy, configures the service point
 * and starts the streaming, monitoring, update, joystick and CPU services one after another.
 * Nothing is caught, so the first exception stops the rest of the sequence.
 */
using Telvonex.Core.Logging;
using Telvonex.RemoteAccess.Proxy;
using Telvonex.Vapix;
using CameraCompanion.ApplicationStartup.Services.Private.Diagnostics;
using CameraCompanion.Components.Startup;
using CameraCompanion.LiveView.Joystick;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using Common.Net;
using Common.Settings;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    internal class ServiceStarter : IServiceStarter
    {
        /// <summary>
        /// Injected dependencies are kept unchanged for the object's lifetime and are only used in
        /// StartServices.
        /// </summary>
        private readonly IUnsafeHeaderService unsafeHeaderService;
        private readonly IStreamingSessionService streamingSessionService;
        private readonly IServicePointConfigurator servicePointConfigurator;
        private readonly IComputerStateMonitor computerStateMonitor;
        private readonly IForceSoftwareRenderingSetting forceSoftwareRenderingSetting;
        private readonly IAutomaticCheckForUpdateService automaticCheckForUpdateService;
        private readonly IResourceMonitor resourceMonitor;
        private readonly IThreadPoolMonitor threadPoolMonitor;
        private readonly ICameraJoystickService joystick;
        private readonly IUIThreadMonitor uiThreadMonitor;
        private readonly ICpuMonitor cpuLoadMonitor;
        private readonly IRemoteAccessProxyService remoteAccessProxyService;
        private readonly IRemoteAccessTopLevelDomainNameSetting remoteAccessTopLevelDomainNameSetting;

        /// <summary>
        /// Stores each dependency as given. No argument is checked for null, so a missing one
        /// surfaces only when StartServices uses it.
        /// </summary>
        public ServiceStarter(IUnsafeHeaderService unsafeHeaderService,
                              IStreamingSessionService streamingSessionService,
                              IServicePointConfigurator servicePointConfigurator,
                              IComputerStateMonitor computerStateMonitor,
                              IForceSoftwareRenderingSetting forceSoftwareRenderingSetting,
                              IAutomaticCheckForUpdateService automaticCheckForUpdateService,
                              IResourceMonitor resourceMonitor,
                              IThreadPoolMonitor threadPoolMonitor,
                              ICameraJoystickService joystick,
                              IUIThreadMonitor uiThreadMonitor,
                              ICpuMonitor cpuLoadMonitor,
                              IRemoteAccessProxyService remoteAccessProxyService,
                              IRemoteAccessTopLevelDomainNameSetting remoteAccessTopLevelDomainNameSetting)
        {
            this.streamingSessionService = streamingSessionService;
            this.unsafeHeaderService = unsafeHeaderService;
            this.servicePointConfigurator = servicePointConfigurator;
            this.computerStateMonitor = computerStateMonitor;
            this.forceSoftwareRenderingSetting = forceSoftwareRenderingSetting;
            this.automaticCheckForUpdateService = automaticCheckForUpdateService;
            this.resourceMonitor = resourceMonitor;
            this.threadPoolMonitor = threadPoolMonitor;
            this.joystick = joystick;
            this.uiThreadMonitor = uiThreadMonitor;
            this.cpuLoadMonitor = cpuLoadMonitor;
            this.remoteAccessProxyService = remoteAccessProxyService;
            this.remoteAccessTopLevelDomainNameSetting = remoteAccessTopLevelDomainNameSetting;
        }

        /// <summary>
        /// Calls run strictly in order on the caller's thread. If any of them throws, every service
        /// after it is left unstarted.
        /// </summary>
        public void StartServices()
        {
            Log.Info("Starting services");
            
            // Set before any service starts, so every service started below already sees digest
            // authentication required.
            SecurityConfiguration.RequireDigestAuthentication = true;

            Log.Info("Starting remoteAccessProxyService");
            // The top-level domain setting is read once, at this moment, and passed to the proxy.
            remoteAccessProxyService.EnableProxy(remoteAccessTopLevelDomainNameSetting.Value);

            Log.Info("Starting servicePointConfigurator");
            servicePointConfigurator.ConfigureServicePoint();

            Log.Info("Starting unsafeHeaderService");
            unsafeHeaderService.Start();

            Log.Info("Starting streamingSessionService");
            streamingSessionService.Start();

            Log.Info("Starting state monitoring");
            computerStateMonitor.StartMonitoring();

            Log.Info("Force software rendering to {0}", forceSoftwareRenderingSetting.Value);
            // Applied to the static VideoControl property during startup, using the same setting
            // value that was just logged.
            VideoControl.ForceSoftwareRendering = forceSoftwareRenderingSetting.Value;
            
            Log.Info("Start automatic update check");
            // Any value this call returns is not waited on, so the services after it start at
            // once.
            automaticCheckForUpdateService.StartAsync();

            Log.Info("Starting resource monitoring");
            resourceMonitor.Start();

            Log.Info("Starting UI thread monitor");
            uiThreadMonitor.Start();

            Log.Info("Starting thread pool monitoring");
            threadPoolMonitor.Start();

            Log.Info("Starting joystick monitoring");
            joystick.StartMonitoring();

            Log.Info("Starting cpu load monitor");
            cpuLoadMonitor.Start();

            Log.Info("Services started");
        }
    }
}
