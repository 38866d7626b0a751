/*
 * Records machine details and system state changes in the log for diagnostics. StartMonitoring
 * first writes a one-time snapshot of the OS, screens and WPF rendering tier. It then subscribes
 * handlers to WPF, SystemEvents and input-language events, and each handler only writes a log
 * line. The screen saver has no event here, so a self-rearming one-shot timer polls it once a
 * second through the Win32 SystemParametersInfo call. Only changes between consecutive polls are
 * logged.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Telvonex.Core.Logging;
using CameraCompanion.Components.Startup;
using Microsoft.Win32;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    internal class ComputerStateMonitor : IComputerStateMonitor
    {
        /// <summary>
        /// Delay in milliseconds before each poll. The timer's period is always Timeout.Infinite,
        /// so each poll schedules the next one itself.
        /// </summary>
        private const int PollerInterval = 1000;
        /// <summary>
        /// A Timer built with only a callback has no due time, so it never fires until
        /// StartMonitoring calls Change. It is static, so every instance shares this one poller.
        /// </summary>
        private static readonly Timer ScreenSaverPoller = new Timer(ScreensaverStateCheck);
        /// <summary>
        /// Last polled screen saver state. It starts false, so the first poll logs only if the
        /// screen saver is already running.
        /// </summary>
        private static bool oldIsScreensaverActive = false;

        /// <summary>
        /// Writes the snapshot before subscribing, so the baseline values come before any change
        /// entries in the log.
        /// </summary>
        public void StartMonitoring()
        {
            Log.Info("Starting monitoring computer states");
            LogComputerInfo();

            // This is the only instance handler; the rest are static and need no object.
            RenderCapability.TierChanged += TierChanged;
                
            SystemEvents.PowerModeChanged += PowerModeChanged;
            SystemEvents.SessionSwitch += SessionSwitch;
            SystemEvents.SessionEnding += SessionEnding;
            SystemEvents.SessionEnded += SessionEnded;

            SystemEvents.TimeChanged += TimeChanged;
            SystemEvents.DisplaySettingsChanging += DisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged += DisplaySettingsChanged;
            
            InputLanguageManager.Current.InputLanguageChanging += InputLanguageChanging;
            InputLanguageManager.Current.InputLanguageChanged += InputLanguageChanged;
            
            // First poll happens one second from now. ScreensaverStateCheck re-arms the timer
            // after that.
            ScreenSaverPoller.Change(PollerInterval, Timeout.Infinite);

            Log.Info("Started monitoring computer states");
        }

        /// <summary>
        /// Gathers its values from Environment, WPF SystemParameters, WinForms Screen and
        /// RenderCapability, and writes one log line per value.
        /// </summary>
        private static void LogComputerInfo()
        {
            Log.Info("OS version is: " + Environment.OSVersion.VersionString);
            Log.Info(".NET version is: " + Environment.Version);
            Log.Info("Is 64-bit operating system: {0}", Environment.Is64BitOperatingSystem);
            Log.Info("Processor count: {0}", Environment.ProcessorCount);
            
            Log.Info("Primary screen display settings are {0}x{1}",
                SystemParameters.PrimaryScreenWidth,
                SystemParameters.PrimaryScreenHeight);
            
            Log.Info("Virtual screen display settings are {0}x{1}",
                SystemParameters.VirtualScreenWidth,
                SystemParameters.VirtualScreenHeight);
            
            Log.Info("Number of screens: {0}", System.Windows.Forms.Screen.AllScreens.Length);
            Log.Info("Machine name: {0}", Environment.MachineName);
            Log.Info("Current user: {0}", Environment.UserName);
            Log.Info("Current domain user: {0}", Environment.UserDomainName);

            int? renderCapabilityTier = new RenderTierHelper().GetRenderCapabilityTier();
            // Tiers 0 and 1, or an unreadable tier, are logged as warnings; anything higher is
            // logged as info. For example, a result of 1 gives the warning "RenderCapability.Tier
            // == 1".
            if (!renderCapabilityTier.HasValue)
            {
                Log.Warn("Unable to read RenderCapability.Tier");
            }
            else if (renderCapabilityTier.Value == 0)
            {
                Log.Warn("RenderCapability.Tier == " + renderCapabilityTier);
            }
            else if (renderCapabilityTier.Value == 1)
            {
                Log.Warn("RenderCapability.Tier == " + renderCapabilityTier);
            }
            else
            {
                Log.Info("RenderCapability.Tier == " + renderCapabilityTier);
            }

            Log.Info("Maximum hardware texture size {0}", RenderCapability.MaxHardwareTextureSize);
        }

        private static void SessionEnded(object sender, SessionEndedEventArgs e)
        {
            Log.Info("Session ended reason: " + e.Reason);
        }

        private static void SessionEnding(object sender, SessionEndingEventArgs e)
        {
            Log.Info("Session ending reason: " + e.Reason);
        }

        /// <summary>
        /// Logs the same three values as DisplaySettingsChanged, so the entries from before and
        /// after a change can be compared.
        /// </summary>
        private static void DisplaySettingsChanging(object sender, EventArgs e)
        {
            Log.Info("Display settings is changing, current Primary {0}x{1}",
                SystemParameters.PrimaryScreenWidth,
                SystemParameters.PrimaryScreenHeight);

            Log.Info("Display settings is changing, Virtual screen display settings are {0}x{1}",
                SystemParameters.VirtualScreenWidth,
                SystemParameters.VirtualScreenHeight);
            
            Log.Info("Display settings is changing, screen count: {0}", System.Windows.Forms.Screen.AllScreens.Length);
        }

        private static void DisplaySettingsChanged(object sender, EventArgs e)
        {
            Log.Info("Display settings has changed, current Primary {0}x{1}",
                SystemParameters.PrimaryScreenWidth,
                SystemParameters.PrimaryScreenHeight);
            
            Log.Info("Display settings has changed, Virtual screen display settings are {0}x{1}",
                SystemParameters.VirtualScreenWidth,
                SystemParameters.VirtualScreenHeight);

            Log.Info("Display settings has changed, screen count: {0}", System.Windows.Forms.Screen.AllScreens.Length);
        }

        private static void TimeChanged(object sender, EventArgs e)
        {
            // Both clocks are logged, so a change that moves only local time can be told apart
            // from one that moves UTC.
            Log.Info("Time has changed to local: {0}, UTC: {1}", DateTime.Now, DateTime.UtcNow);
        }

        private static void SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Log.Info("Session switched reason: " + e.Reason);
        }

        private static void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            Log.Info("Power mode changed to mode: " + e.Mode);
        }

        private static void InputLanguageChanging(object sender, InputLanguageEventArgs e)
        {
            Log.Info("Input language changing {0} => {1}", e.PreviousLanguage, e.NewLanguage);
        }

        private static void InputLanguageChanged(object sender, InputLanguageEventArgs e)
        {
            Log.Info("Input language changed {0} => {1}", e.PreviousLanguage, e.NewLanguage);
        }

        private void TierChanged(object sender, EventArgs e)
        {
            // GetHashCode tells instances apart in the log. The tier is kept in the high word of
            // RenderCapability.Tier, so 0x00020000 shifted right by 16 gives 2.
            Log.Info("{0} Tier Changed - {1}.", GetHashCode(), (RenderCapability.Tier >> 16));
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is re-armed only at the end, so the next poll
        /// starts a second after this one finishes and polls never overlap.
        /// </summary>
        private static void ScreensaverStateCheck(object dummy)
        {
            bool isScreensaverActive = IsScreensaverActive();
            if (isScreensaverActive != oldIsScreensaverActive)
            {
                Log.Info("Screen saver changed state: " + isScreensaverActive);
                oldIsScreensaverActive = isScreensaverActive;
            }

            ScreenSaverPoller.Change(PollerInterval, Timeout.Infinite);
        }

        /// <summary>
        /// Returns true only when the call succeeds and reports a running screen saver.
        /// </summary>
        private static bool IsScreensaverActive()
        {
            int result = 0;

            try
            {
                // A nonzero return means the call succeeded and wrote the running flag into
                // result.
                if (NativeMethods.SystemParametersInfo(
                    NativeMethods.SPI_GETSCREENSAVERRUNNING, 0, ref result, 0) != 0)
                {
                    return result != 0;
                }
            }
            catch(DllNotFoundException e)
            {
                Log.Error("Could not poll screen saver: {0}",e);
            }
            catch (Win32Exception e)
            {
                Log.Error("Could not poll screen saver: {0}",e);
            }

            // Reached when the call returns 0 or one of the caught exceptions occurs. Such a poll
            // reads as "not running" and can log a change to false.
            return false;
        }
    }

    /// <summary>
    /// Platform-invoke declarations used by the screen saver poll.
    /// </summary>
    internal static class NativeMethods
    {
        // The CharSet must match the CharSet of the corresponding PInvoke signature              
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int SystemParametersInfo(
            int uAction, int uParam, ref int lpvParam, int fuWinIni);

        /// <summary>
        /// SPI action code that asks whether the screen saver is running. The answer comes back
        /// through the ref parameter.
        /// </summary>
        internal static readonly int SPI_GETSCREENSAVERRUNNING = 114;
    }
}
