using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Common.OS;
using Common.Settings;
using CameraCompanion.Properties;

namespace CameraCompanion.ApplicationWindow.About.Private
{
    internal class AboutDialogViewModel : DialogViewModelBase, IAboutDialogViewModel
    {
        private const string TelvonexUrl = "www.vendor.example";
        private const string ProductUrl = "http://www.vendor.example/r/?keyword=productpage";
        /// <summary>
        /// A relative file name, resolved against the entry assembly path when the command runs.
        /// </summary>
        private const string LicensePath = "LicenseAgreement.rtf";

        private readonly IVersionInfo versionInfo;
        private readonly IShell shell;
        private readonly IProductVersion productVersion;
        private readonly IEntryAssemblyPath entryAssemblyPath;

        public AboutDialogViewModel(IEntryAssemblyPath entryAssemblyPath, IVersionInfo versionInfo, IShell shell, IProductVersion productVersion)
        {
            Parameter.RequiresNotNull(entryAssemblyPath);
            Parameter.RequiresNotNull(versionInfo);
            Parameter.RequiresNotNull(shell);

            this.entryAssemblyPath = entryAssemblyPath;
            this.versionInfo = versionInfo;
            this.shell = shell;
            this.productVersion = productVersion;
            
            OpenProductPageCommand = new RelayCommandAsync(OpenProductPageAsync);
            OpenTelvonexPageCommand = new RelayCommandAsync(OpenTelvonexPageAsync);
            OpenLicenseAgreementCommand = new RelayCommandAsync(OpenLicenseAgreementAsync);
        }

        public RelayCommandAsync OpenProductPageCommand { get; private set; }
        public RelayCommandAsync OpenTelvonexPageCommand { get; private set; }
        public RelayCommandAsync OpenLicenseAgreementCommand { get; private set; }

        public string VersionNumber
        {
            // Computed on every read by filling the resource format string with the raw product
            // version; nothing is cached.
            get { return Resources.About_ProductVersionNumber.FormatUI(productVersion.Value); }
        }

        public string CopyrightText
        {
            get { return this.versionInfo.Value.LegalCopyright; }
        }

        private async Task OpenLicenseAgreementAsync()
        {
            // Combining the entry assembly path with the relative name means the license file must
            // ship in that folder, e.g. "<appdir>\LicenseAgreement.rtf".
            var path = Path.Combine(this.entryAssemblyPath.Value, LicensePath);
            await OpenAsync(path);
        }

        private async Task OpenTelvonexPageAsync()
        {
            await OpenAsync(TelvonexUrl);
        }

        private async Task OpenProductPageAsync()
        {
            await OpenAsync(ProductUrl);
        }

        private async Task OpenAsync(string path)
        {
            try
            {
                // The URL or file path is the thing to start, with no arguments and a normal
                // window.
                await this.shell.StartAsync(path, "", ProcessWindowStyle.Normal);
            }
            catch (Win32Exception ex)
            {
                // Only Win32Exception is handled here. Any other exception propagates out of the
                // command's task.
                Log.Warn("Failed to open path: {0}", ex);
            }
        }
        
    }
}
