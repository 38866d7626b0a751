namespace CameraCompanion.Components.ApplicationWindow
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using CameraCompanion.Properties;
    using Core.Components.Settings;
    using JetBrains.Annotations;
    using Telvonex.UI.Mvvm;
    using Services.Components.OS;

    /// <summary>
    /// Class AboutDialogViewModel.
    /// </summary>
    public class AboutDialogViewModel : DialogViewModelBase, IAboutDialogViewModel
    {
        private const string TelvonexUrl = "www.vendor.example";
        private const string ProductUrl = "http://www.vendor.example/r/?keyword=productpage";
        /// <summary>
        /// Relative file name only; it is combined with the entry assembly directory each time the
        /// license command runs.
        /// </summary>
        private const string LicensePath = "LicenseAgreement.rtf";
        private readonly IVersionInfo versionInfo;
        private readonly IShell shell;
        private readonly IProductVersion productVersion;
        private readonly IEntryAssemblyPath entryAssemblyPath;

        public AboutDialogViewModel(
            IEntryAssemblyPath entryAssemblyPath,
            IVersionInfo versionInfo,
            IShell shell,
            IProductVersion productVersion)
        {
            // Fails fast on a null dependency before any field is assigned.
            Parameter.RequiresNotNull(entryAssemblyPath);
            Parameter.RequiresNotNull(versionInfo);
            Parameter.RequiresNotNull(shell);

            this.entryAssemblyPath = entryAssemblyPath;
            this.versionInfo = versionInfo;
            this.shell = shell;
            this.productVersion = productVersion;

            // Each command wraps one private method below, and all three end in the shared
            // OpenAsync.
            this.OpenProductPageCommand = new RelayCommandAsync(this.OpenProductPageAsync);
            this.OpenTelvonexPageCommand = new RelayCommandAsync(this.OpenTelvonexPageAsync);
            this.OpenLicenseAgreementCommand = new RelayCommandAsync(this.OpenLicenseAgreementAsync);
        }

        /// <summary>
        /// Gets the open product page command.
        /// </summary>
        [UsedImplicitly]
        public RelayCommandAsync OpenProductPageCommand { get; private set; }

        /// <summary>
        /// Gets the open vendor page command.
        /// </summary>
        [UsedImplicitly]
        public RelayCommandAsync OpenTelvonexPageCommand { get; private set; }

        /// <summary>
        /// Gets the open license agreement command.
        /// </summary>
        [UsedImplicitly]
        public RelayCommandAsync OpenLicenseAgreementCommand { get; private set; }

        /// <summary>
        /// Version info for the dialog i.e. "Version: 2.0.0"
        /// </summary>
        /// <value>The version number.</value>
        [UsedImplicitly]
        public string VersionNumber
        {
            get
            {
                // Rebuilt on every read by filling the resource template with the current product
                // version value, so it always shows the value at the time of the read.
                return Properties.Resources
                    .About_ProductVersionNumber.FormatUI(this.productVersion.Value);
            }
        }

        /// <summary>
        /// Gets the copyright text on footer of dialog.
        /// </summary>
        /// <value>The copyright text.</value>
        [UsedImplicitly]
        public string CopyrightText
        {
            get
            {
                return this.versionInfo.Value.LegalCopyright;
            }
        }

        private async Task OpenLicenseAgreementAsync()
        {
            // Disclaimer: LicenseAgreement.rtf is moved during build process,
            // so the assumption here is that the assembly is in the root folder.
            var path = Path.Combine(this.entryAssemblyPath.Value, LicensePath);

            await this.OpenAsync(path);
        }

        private async Task OpenTelvonexPageAsync()
        {
            await this.OpenAsync(TelvonexUrl);
        }

        private async Task OpenProductPageAsync()
        {
            await this.OpenAsync(ProductUrl);
        }

        private async Task OpenAsync([NotNull] string path)
        {
            try
            {
                // The target is handed over with an empty argument string, so addresses and file
                // paths are opened in the same way.
                await this.shell.StartAsync(path, string.Empty, ProcessWindowStyle.Normal);
            }
            catch (Win32Exception e)
            {
                // Only a Win32Exception is caught and logged here; any other exception from the
                // shell propagates to the awaiting command.
                Log.Warn("Failed to open path: {0}", e);
            }
        }
    }
}
