/*
 * Keeps the system and display awake during full-screen viewing and restores the defaults
 * afterwards, using the Win32 SetThreadExecutionState and SystemParametersInfo calls.
 * PreventSleepMode and ResumeDefaultMode work as a pair: preventsSleepMode turns repeated calls
 * into no-ops, and screenSaverIsActive carries the screen saver state from the first call to the
 * second.
 */
namespace CameraCompanion.Components.LiveView.FullScreen
{
    using Telvonex.Core.Logging;

    /// <summary>
    /// Implements logic to prevent the system from entering sleep and standby while a camera is in Full Screen mode.
    /// </summary>
    public class PowerModeService : IPowerModeService
    {
        // SPIF_SENDWININICHANGE - Broadcasts the setting change to all top-level windows.
        private const uint SendWinIniChange = 2;

        /// <summary>
        /// Guards both flags so that concurrent prevent and resume calls cannot interleave their
        /// reads and writes.
        /// </summary>
        private readonly object syncRoot = new object();
        private bool preventsSleepMode;
        private bool screenSaverIsActive;

        /// <summary>
        /// Prevent Sleep Mode
        /// </summary>
        public void PreventSleepMode()
        {
            lock (syncRoot)
            {
                if (!preventsSleepMode)
                {
                    ExecutionState lastExecutionState;

                    preventsSleepMode = true;

                    lastExecutionState = NativeMethods.SetThreadExecutionState(ExecutionState.SystemRequired | ExecutionState.DisplayRequired | ExecutionState.Continues);

                    // Remembered so that ResumeDefaultMode turns the screen saver back on only if
                    // it was on before; a saver that was already off stays off.
                    screenSaverIsActive = GetScreenSaverActive();
                    if (screenSaverIsActive)
                    {
                        SetScreenSaverActive(false);
                    }

                    // SetThreadExecutionState returns the previous state, and zero signals
                    // failure; the flag is already set, so a later resume call still runs.
                    if (lastExecutionState == 0)
                    {
                        Log.Error("Failed to prevent sleep mode");
                    }
                }
            }
        }

        /// <summary>
        /// Resume Default Mode
        /// </summary>
        public void ResumeDefaultMode()
        {
            lock (syncRoot)
            {
                if (preventsSleepMode)
                {
                    ExecutionState lastExecutionState;

                    preventsSleepMode = false;

                    // Passing only Continues clears the SystemRequired and DisplayRequired
                    // requests made in PreventSleepMode.
                    lastExecutionState = NativeMethods.SetThreadExecutionState(ExecutionState.Continues);

                    if (screenSaverIsActive)
                    {
                        SetScreenSaverActive(true);
                    }

                    if (lastExecutionState == 0)
                    {
                        Log.Error("Failed to resume default mode");
                    }
                }
            }
        }

        private static bool GetScreenSaverActive()
        {
            bool active = false;

            // If the query fails, active stays false, so the saver is treated as off and is left
            // untouched.
            if (!NativeMethods.SystemParametersInfo(ScreenSaverParameters.GetScreenSaverActive, 0, ref active, 0))
            {
                Log.Error("Failed to get screen saver state.");
            }

            return active;
        }

        private static void SetScreenSaverActive(bool enable)
        {
            bool temp = false;
            
            if (!NativeMethods.SystemParametersInfo(ScreenSaverParameters.SetScreenSaverActive, enable ? 1 : 0, ref temp, SendWinIniChange))
            {
                Log.Error("Failed to set screen saver state enable: {0}", enable);
            }
        }
    }
}
