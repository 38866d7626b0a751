/*
 * Checks whether a newer product version exists for the current language. It stores the check
 * time, downloads the update XML from the address service, parses it, compares the highest
 * matching version with the running one and raises NewUpdateAvailable when the feed's version is
 * newer. A successful comparison clears the initial-check flag, which the address service reads
 * when building its next address. Cancellation, web errors and format errors become UpdateResult
 * values instead of being thrown. DownloadLatestVersionAsync separately asks the shell to open the
 * fixed download address.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private.UpdateInfo;
using Common;
using Common.Localization;
using Common.Net;
using Common.OS;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private
{
    [SingleInstance]
    internal class ProductUpdatesService : IProductUpdatesService
    {
        private readonly IBasicAuthenticationWebTaskClient webTaskClient;
        private readonly IShell shell;
        private readonly IProductUpdateAddress productUpdateAddress;
        private readonly ITelvonexUpdateInfoParser updateInfoParser;
        private readonly IUpdateCheckPerformedSetting updateCheckPerformedSetting;
        private readonly ITimeSource timeSource;
        private readonly IVersionInfo versionInfo;
        private readonly IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings;
        private readonly ILanguageSetting languageSetting;

        public event EventHandler<NewUpdateEventArgs> NewUpdateAvailable;

        public ProductUpdatesService(IBasicAuthenticationWebTaskClient webTaskClient, IShell shell,
            IProductUpdateAddress productUpdateAddress, ITelvonexUpdateInfoParser updateInfoParser,
            IUpdateCheckPerformedSetting updateCheckPerformedSetting, ITimeSource timeSource, IVersionInfo versionInfo,
            IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings, ILanguageSetting languageSetting)
        {
            this.webTaskClient = webTaskClient;
            this.shell = shell;
            this.productUpdateAddress = productUpdateAddress;
            this.updateInfoParser = updateInfoParser;
            this.updateCheckPerformedSetting = updateCheckPerformedSetting;
            this.timeSource = timeSource;
            this.versionInfo = versionInfo;
            this.isInitialUpdateCheckSettings = isInitialUpdateCheckSettings;
            this.languageSetting = languageSetting;
        }

        public async Task<UpdateResult> CheckForUpdateAsync(bool isUpdateInitiatedByUser, CancellationToken ct)
        {
            Log.Info("Check for updates, last performed {0}", updateCheckPerformedSetting.Value);
            // The new timestamp is stored before the request, so it is recorded even when the
            // check later fails or is cancelled; the log line above shows the previous value.
            updateCheckPerformedSetting.Value = timeSource.GetUtcTime();

            try
            {
                var updateInfoXml = await GetUpdateInfoXmlAsync(ct);

                // An empty or whitespace-only response ends the check with Error before parsing
                // and leaves the initial-check flag set.
                if (string.IsNullOrWhiteSpace(updateInfoXml))
                {
                    return UpdateResult.Error;
                }

                var updateInfo = updateInfoParser.Parse(updateInfoXml);
                var result = GetUpdateResult(updateInfo);

                // Only a completed comparison clears the flag, so after NoContact, Error or
                // Canceled the next request is still sent as an initial check.
                if ((result == UpdateResult.NewVersionExists) || (result == UpdateResult.UpToDate))
                {
                    isInitialUpdateCheckSettings.Value = false;
                }

                SendEventIfNewUpdateAvailable(result, isUpdateInitiatedByUser);
                Log.Info("Check for updates, result: {0}", result);
                return result;
            }
            catch (OperationCanceledException)
            {
                Log.Info("Check for update canceled");
                return UpdateResult.Canceled;
            }
            catch (System.Net.WebException ex)
            {
                Log.Warn("Updates check connection error: {0}", ex);

                // A web error caught after the token was cancelled is reported as Canceled rather
                // than NoContact.
                if (ct.IsCancellationRequested)
                {
                    return UpdateResult.Canceled;
                }

                return UpdateResult.NoContact;
            }
            catch (FormatException ex)
            {
                Log.Warn("Updates check format error: {0}", ex);
                return UpdateResult.Error;
            }

        }

        public Task DownloadLatestVersionAsync()
        {
            return shell.StartAsync(productUpdateAddress.DownloadProductAddress);
        }

        protected virtual void OnNewUpdateAvailable(NewUpdateEventArgs e)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // invocation list even if a subscriber detaches in between.
            var handler = NewUpdateAvailable;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private Task<string> GetUpdateInfoXmlAsync(CancellationToken ct)
        {
            // An unparseable address makes the Uri constructor throw UriFormatException, which is
            // a FormatException, so the check returns Error.
            var updateServerAddress = new Uri(productUpdateAddress.UpdateServerAddress);
            // Task.Run unwraps the client's task, and since the token also goes to Task.Run, a
            // cancellation before the delegate starts surfaces as an OperationCanceledException
            // and yields Canceled.
            return Task.Run(() => webTaskClient.GetStringAsync(updateServerAddress, ct), ct);
        }

        private UpdateResult GetUpdateResult(TelvonexUpdateInfo updateInfo)
        {
            // Only versions listing the current language count: with entries 2.1 (en, de) and 2.3
            // (de), language en and running version 2.0, the latest is 2.1 and the result is
            // NewVersionExists. If no entry lists the language, Max returns null and the
            // comparison reports UpToDate.
            var currentProductVersion = versionInfo.Value.ProductVersion;
            var latestProductVersion = updateInfo.ProductVersions
                .Where(version => version.Languages.Contains(languageSetting.CurrentLanguage))
                .Max(productVersion => productVersion.Version);

            Log.Info("Latest version: {0}, Current version: {1}", latestProductVersion, currentProductVersion);

            if (latestProductVersion > currentProductVersion)
            {
                return UpdateResult.NewVersionExists;
            }

            return UpdateResult.UpToDate;
        }

        private void SendEventIfNewUpdateAvailable(UpdateResult updateInfo, bool isUpdateInitiatedByUser)
        {
            if (updateInfo == UpdateResult.NewVersionExists)
            {
                Log.Info("Newer update available");
                OnNewUpdateAvailable(new NewUpdateEventArgs(isUpdateInitiatedByUser));
            }
        }
    }
}
