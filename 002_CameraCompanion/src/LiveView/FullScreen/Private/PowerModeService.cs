/*
 * Keeps the system and display awake while full screen is shown and turns the screen saver off for
 * that time, restoring it afterwards only if it had been on. A lock and the preventsSleepMode flag
 * make each call act only on a real change, so repeated PreventSleepMode or ResumeDefaultMode
 * calls do nothing.
 */
using Telvonex.Core.Logging;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class PowerModeService : IPowerModeService
    {
        private const uint SendWinIniChange = 0x0002;
        private readonly object syncRoot = new object();
        private bool preventsSleepMode;
        /// <summary>
        /// Holds the screen saver state read when sleep was prevented; ResumeDefaultMode re-enables
        /// the screen saver only when this is true.
        /// </summary>
        private bool screenSaverIsActive;
        
        /// <summary>
        /// Prevent idle to put the system in sleep mode.
        /// </summary>
        public void PreventSleepMode()
        {
            lock (syncRoot)
            {
                if (!preventsSleepMode)
                {
                    preventsSleepMode = true;
                    // With Continues set, the system and display requirements stay in force for
                    // the calling thread until SetThreadExecutionState is called again with
                    // Continues alone, as ResumeDefaultMode does.
                    ExecutionState executionState = NativeMethods.SetThreadExecutionState(ExecutionState.SystemRequired | ExecutionState.DisplayRequired | ExecutionState.Continues);
                    screenSaverIsActive = GetScreenSaverActive();
                    if (screenSaverIsActive)
                    {
                        SetScreenSaverActive(false);
                    }

                    // A None return is treated as failure and only logged; the flag stays set and
                    // the screen saver stays changed.
                    if (executionState == ExecutionState.None)
                    {
                        Log.Error("Failed to prevent sleep mode");
                    }
                }
            }
        }

        /// <summary>
        /// Resume default mode when idle.
        /// </summary>
        public void ResumeDefaultMode()
        {
            lock (syncRoot)
            {
                if(preventsSleepMode)
                {
                    preventsSleepMode = false;
                    ExecutionState executionState = NativeMethods.SetThreadExecutionState(ExecutionState.Continues);
                    if (screenSaverIsActive)
                    {
                        SetScreenSaverActive(true);
                    }

                    if (executionState == ExecutionState.None)
                    {
                        Log.Error("Failed to resume default mode");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the screen saver state.
        /// </summary>
        /// <returns>True if screen saver is enabled, otherwise False.</returns>
        private static bool GetScreenSaverActive()
        {
            bool result = false;
            bool success = NativeMethods.SystemParametersInfo(ScreenSaverParameters.GetScreenSaverActive, 0, ref result, 0);
            if (!success)
            {
                Log.Error("Failed to get screen saver state.");
            }
            return result;
        }

        /// <summary>
        /// sets whether the screen saver will be active when activity stops.
        /// </summary>
        /// <param name="enable">Status of screen saver.</param>
        private static void SetScreenSaverActive(bool enable)
        {
            bool result = false;
            // Passes 1 or 0 as the state to set; the result reference is required by the signature
            // and is not read afterwards.
            bool success = NativeMethods.SystemParametersInfo(ScreenSaverParameters.SetScreenSaverActive, enable ? 1 : 0, ref result, SendWinIniChange);
            if (!success)
            {
                Log.Error("Failed to set screen saver state enable: {0}", enable);
            }
        }
    }
}
