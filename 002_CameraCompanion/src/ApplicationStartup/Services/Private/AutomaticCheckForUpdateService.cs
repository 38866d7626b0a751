/*
 * After a delay taken from the settings, runs one update check at startup when the initial-check
 * flag is set or the recorded last check is at least one interval old, then loops forever. Each
 * pass of the loop sleeps until the recorded last check time plus the interval and checks again.
 * Both the waiting and the clock go through ITimeSource, and the last check time is read from
 * IUpdateCheckPerformedSetting on every decision. Nothing here writes that setting, so the loop
 * waits only while the stored time lies less than one interval back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    /// <summary>
    /// Checks for updates in the background: a while after the start, when no check has yet reached the update server
    /// or the last check is older than the interval, and then once each interval while the program runs. A newer
    /// version is announced through <see cref="IProductUpdatesService.NewUpdateAvailable"/> (the tray icon).
    /// </summary>
    internal class AutomaticCheckForUpdateService : IAutomaticCheckForUpdateService
    {
        private readonly IProductUpdatesService productUpdatesService;
        private readonly IAutomaticCheckForUpdateSettings automaticCheckForUpdateSettings;
        private readonly IUpdateCheckPerformedSetting updateCheckPerformedSetting;
        private readonly IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings;
        private readonly ITimeSource timeSource;

        public AutomaticCheckForUpdateService(IProductUpdatesService productUpdatesService,
            IAutomaticCheckForUpdateSettings automaticCheckForUpdateSettings,
            IUpdateCheckPerformedSetting updateCheckPerformedSetting,
            IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings, ITimeSource timeSource)
        {
            this.productUpdatesService = productUpdatesService;
            this.automaticCheckForUpdateSettings = automaticCheckForUpdateSettings;
            this.updateCheckPerformedSetting = updateCheckPerformedSetting;
            this.isInitialUpdateCheckSettings = isInitialUpdateCheckSettings;
            this.timeSource = timeSource;
        }

        public async Task StartAsync()
        {
            var settings = automaticCheckForUpdateSettings.Value;
            // With the default of 24 in CheckIntervalHours, the interval is 24 hours. It is read
            // once, so a later change to the setting takes effect only on the next start.
            var interval = TimeSpan.FromHours(settings.CheckIntervalHours);

            await timeSource.DelayAsync(TimeSpan.FromSeconds(settings.DelayAfterStartSeconds), CancellationToken.None);

            // For example, with a last check at 10:00 yesterday, an interval of 24 hours and a
            // current time of 11:00, the result is 10:00 + 24h − 11:00 = −1h. That is not above
            // zero, so the check runs now.
            if (isInitialUpdateCheckSettings.Value || (TimeUntilNextCheck(interval) <= TimeSpan.Zero))
            {
                await CheckAsync();
            }
            else
            {
                Log.Info("Automatic update check not due, last performed {0}", updateCheckPerformedSetting.Value);
            }

            // The loop is started without being awaited, so the task returned by StartAsync
            // completes after the startup decision while the periodic checks keep running.
            CheckEachIntervalAsync(interval).FailOnFaulted();
        }

        private async Task CheckEachIntervalAsync(TimeSpan interval)
        {
            while (true)
            {
                // The wait is recomputed on every pass, so a last check time stored elsewhere in
                // the meantime moves the next check.
                var timeUntilNextCheck = TimeUntilNextCheck(interval);

                if (timeUntilNextCheck > TimeSpan.Zero)
                {
                    // A zero or negative remaining time skips the wait and checks at once.
                    await timeSource.DelayAsync(timeUntilNextCheck, CancellationToken.None);
                }

                await CheckAsync();
            }
        }

        private TimeSpan TimeUntilNextCheck(TimeSpan interval)
        {
            // This is the stored time of the last check plus the interval, minus the current UTC
            // time. It is positive while a check is not yet due.
            return updateCheckPerformedSetting.Value + interval - timeSource.GetUtcTime();
        }

        private Task<UpdateResult> CheckAsync()
        {
            Log.Info("Automatic update check");
            // CancellationToken.None means that none of these automatic checks can be cancelled
            // from here.
            return productUpdatesService.CheckForUpdateAsync(false, CancellationToken.None);
        }
    }
}
