/*
 * Shows a tray icon when the product-updates service reports a new version, and starts the
 * download when the icon or its balloon is clicked. Init must be called to subscribe to the
 * service's event. The icon is created once on the UI thread and reused, Hide only makes it
 * invisible, and Dispose releases it. Exceptions thrown synchronously from a click go to the
 * fail-fast service.
 */
namespace CameraCompanion.Components.ApplicationWindow
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Forms;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.UIDispatcher;
    using global::Common.ExceptionHandling;
    using CameraCompanion.Properties;
    using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;

    [SingleInstance]
    public class TrayIconService  : ITrayIconService, IDisposable
    {
        /// <summary>
        /// Balloon display time in milliseconds, passed to ShowBalloonTip.
        /// </summary>
        private const int TimeToShowBalloon = 20000;
        /// <summary>
        /// Longer resource text is cut to this length before it is assigned to the icon's Text.
        /// </summary>
        private const int MaxLengthTrayIconText = 63;
        private readonly IDispatcherService dispatcherService;
        private readonly IProductUpdatesService productUpdatesService;
        private readonly IFailFastService failFastService;

        private bool isDisposed;

        private NotifyIcon notifyUpdateIcon;

        public TrayIconService(IProductUpdatesService productUpdatesService, IDispatcherService dispatcherService, IFailFastService failFastService)
        {
            productUpdatesService.RequiresNotNull("productUpdatesService");
            dispatcherService.RequiresNotNull("dispatcherService");
            failFastService.RequiresNotNull("failFastService");

            this.productUpdatesService = productUpdatesService;
            this.dispatcherService = dispatcherService;
            this.failFastService = failFastService;
        }

        public void Init()
        {
            productUpdatesService.NewUpdateAvailable += UpdateAvailable;
        }

        public void Hide()
        {
            HideUpdateIcon();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The isDisposed flag makes repeated Dispose calls do nothing after the first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                DisposeManagedResources();
            }

            isDisposed = true;
        }

        private void DisposeManagedResources()
        {
            if (notifyUpdateIcon != null)
            {
                notifyUpdateIcon.Dispose();
            }
        }

        private void HideUpdateIcon()
        {
            if (notifyUpdateIcon != null)
            {
                notifyUpdateIcon.Visible = false;
            }
        }

        private void UpdateAvailable(object sender, NewUpdateEventArgs e)
        {
            // Creating and showing the icon is queued onto the UI thread. The NotifyIcon is then
            // always touched there, whichever thread raised the event, and the raiser is not
            // blocked.
            dispatcherService.BeginDispatchOnUIThread(() =>
                {
                    CreateShowUpdateNotifyIcon();
                    // The balloon pops up only for updates found without the user asking. A
                    // user-initiated check just shows the icon.
                    if (!e.IsUpdateInitiatedByUser)
                    {
                        ShowUpdateTrayIconBalloon();
                    }
                });
        }

        private void CreateShowUpdateNotifyIcon()
        {
            // The icon is built and its handlers attached only on the first update. Later updates
            // only make it visible again, so handlers are never attached twice.
            if (notifyUpdateIcon == null)
            {
                var trayIconText = TruncateTrayIconText(Resources.UpdateIcon_UpdateAvailable);

                notifyUpdateIcon = new NotifyIcon();
                notifyUpdateIcon.Icon = Resources.UpdateIcon;
                notifyUpdateIcon.Text = trayIconText;
                notifyUpdateIcon.MouseClick += UpdateClicked;

                notifyUpdateIcon.BalloonTipTitle = Resources.UpdateIcon_BalloonTitle;
                // The balloon reuses the already truncated tooltip text.
                notifyUpdateIcon.BalloonTipText = trayIconText;
                notifyUpdateIcon.BalloonTipClicked += UpdateClicked;
            }

            notifyUpdateIcon.Visible = true;
        }

        private static string TruncateTrayIconText(string trayIconText)
        {
            if (trayIconText.Length <= MaxLengthTrayIconText)
            {
                return trayIconText;
            }

            // An 80-character text keeps its first 63 characters, and the warning logs both
            // versions.
            var truncatedTrayIconText = trayIconText.Substring(0, MaxLengthTrayIconText);

            var message = string.Format(
                CultureInfo.InvariantCulture, 
                "Tray icon text was longer than {0} characters. '{1}' was reduced to '{2}'",
                MaxLengthTrayIconText,
                trayIconText,
                truncatedTrayIconText);

            Log.Warn(message);

            return truncatedTrayIconText;
        }

        private void ShowUpdateTrayIconBalloon()
        {
            // Guards against a call before the icon has been created.
            if (notifyUpdateIcon == null)
            {
                return;
            }

            notifyUpdateIcon.ShowBalloonTip(TimeToShowBalloon);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception is handled in FailFast.")]
        private void UpdateClicked(object sender, System.EventArgs e)
        {
            try
            {
                UpdateApplication();
            }
            catch (Exception exception)
            {
                failFastService.FailFast("Tray icon exception", exception);
            }
        }

        private void UpdateApplication()
        {
            // The download runs asynchronously. Failures of type Win32Exception go to the
            // warning-log handler, and FailOnFaulted is applied to the resulting chain, so those
            // faults do not reach the try/catch in UpdateClicked.
            productUpdatesService
                .DownloadLatestVersionAsync()
                .Catch()
                .Exception<Win32Exception>(e => Log.Warn("Failed to open update path: {0}", e))
                .FailOnFaulted();
        }
    }
}
