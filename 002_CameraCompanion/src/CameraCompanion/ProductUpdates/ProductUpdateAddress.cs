/*
 * Builds the addresses the update service uses. The check address is formatted from the configured
 * template on each read, so it reflects the current version, OS, language and initial-check flag.
 * The download address is a fixed constant.
 */
using System.Globalization;
using Autofac;
using Telvonex.Core.Contracts;
using Common.Localization;
using Common.OS;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    internal class ProductUpdateAddress : IProductUpdateAddress
    {
        private const string DownloadProductUrl = "http://www.vendor.example/r/?keyword=productpage";
        private const string InitialUpdateParameter = "&initial";

        private readonly IUpdateServerAddressSetting updateServerAddressSetting;
        private readonly IVersionInfo versionInfo;
        private readonly IOSVersion osVersion;
        private readonly ILanguageSetting languageSetting;
        private readonly IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings;

        public ProductUpdateAddress(IUpdateServerAddressSetting updateServerAddressSetting, IVersionInfo versionInfo,
            IOSVersion osVersion, ILanguageSetting languageSetting, IIsInitialUpdateCheckSettings isInitialUpdateCheckSettings)
        {
            Parameter.RequiresNotNull(updateServerAddressSetting, "updateServerAddressSetting");
            Parameter.RequiresNotNull(versionInfo, "versionInfo");
            Parameter.RequiresNotNull(osVersion, "osVersion");
            Parameter.RequiresNotNull(languageSetting, "languageSetting");
            Parameter.RequiresNotNull(isInitialUpdateCheckSettings, "isInitialUpdateCheckSettings");

            this.updateServerAddressSetting = updateServerAddressSetting;
            this.versionInfo = versionInfo;
            this.osVersion = osVersion;
            this.languageSetting = languageSetting;
            this.isInitialUpdateCheckSettings = isInitialUpdateCheckSettings;
        }

        public string UpdateServerAddress
        {
            get
            {
                // The template's placeholders receive {0} product version, {1} OS version and {2}
                // current language, formatted with invariant culture; a placeholder index above 2
                // makes string.Format throw a FormatException.
                var address = string.Format(CultureInfo.InvariantCulture, updateServerAddressSetting.Value,
                    versionInfo.Value.ProductVersion, osVersion.Value, languageSetting.CurrentLanguage);

                if (isInitialUpdateCheckSettings.Value)
                {
                    // The marker is appended with a leading ampersand, which assumes the formatted
                    // address already has a query part; the flag stays true until the service
                    // completes a successful comparison.
                    address += InitialUpdateParameter;
                }

                return address;
            }
        }

        public string DownloadProductAddress
        {
            // The same string is returned whatever the version or language.
            get { return DownloadProductUrl; }
        }
    }
}
