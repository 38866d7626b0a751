using System;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    [Serializable]
    public class AutomaticCheckForUpdateSettings
    {
        public AutomaticCheckForUpdateSettings()
        {
            DelayAfterStartSeconds = 60;
            CheckIntervalHours = 24;
        }

        /// <summary>
        /// Gets or sets how long after the start the automatic check waits, so that it does not slow the start.
        /// </summary>
        public int DelayAfterStartSeconds { get; set; }

        /// <summary>
        /// Gets or sets how long after the last check the next one is made.
        /// </summary>
        public int CheckIntervalHours { get; set; }
    }
}
