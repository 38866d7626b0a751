using System;
using System.Globalization;
using System.IO;
using Autofac;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using Common.Localization;
using Common.Settings;
using UpdateServerStandIn;

namespace CameraCompanion.Tests.ProductUpdates
{
    /// <summary>
    /// The program's container with its application data in a folder of the test and the update server address setting
    /// pointing at the update server stand-in, which serves the update information file of that folder.
    /// </summary>
    internal sealed class UpdatesProgram : IDisposable
    {
        /// <summary>
        /// Each instance has its own folder, so parallel tests do not share settings or update
        /// files. Dispose deletes the folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-updates-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;

        public UpdatesProgram()
        {
            Directory.CreateDirectory(folder);
            // The server is started before the container, so its address is ready to be written
            // into the settings.
            Server = UpdateServer.Start(Path.Combine(folder, "update-info.xml"));

            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // Both application data paths point at the test folder, so settings are written there
            // rather than under the user's profile.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            container = builder.Build();

            // As the start does (LocalizationInitializer, which also needs WPF's input language manager).
            Resolve<ILanguageSetting>().CurrentLanguage = Resolve<ILocalizationService>().GetCurrentLanguageCode();
            SetUpdateServerAddress(Server.UpdateServerAddress);
        }

        public UpdateServer Server { get; }

        /// <summary>Gets the version the program reports to the update server.</summary>
        public Version CurrentVersion
        {
            get { return Resolve<IVersionInfo>().Value.ProductVersion; }
        }

        public string CurrentLanguage
        {
            get { return Resolve<ILanguageSetting>().CurrentLanguage; }
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public void SetUpdateServerAddress(string address)
        {
            Resolve<ISettingsService>().WriteSetting(Resolve<IUpdateServerAddressSetting>(), address);
        }

        public void WriteSetting<T>(IReadSetting<T> setting, T value)
        {
            Resolve<ISettingsService>().WriteSetting(setting, value);
        }

        /// <summary>Writes the update server's update information: one product version per (version, languages).</summary>
        public void WriteUpdateInfo(params Tuple<Version, string>[] versions)
        {
            var lines = new System.Text.StringBuilder();
            lines.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            lines.AppendLine("<Product LatestUpdate=\"2026-11-30\">");
            lines.AppendLine("  <ProductVersions>");
            foreach (var version in versions)
            {
                // InvariantCulture keeps the written file the same whatever the culture of the
                // test machine.
                lines.AppendLine(string.Format(CultureInfo.InvariantCulture,
                    "    <ProductVersion Version=\"{0}\" ReleaseDate=\"2026-11-30\" Languages=\"{1}\" />", version.Item1, version.Item2));
            }

            lines.AppendLine("  </ProductVersions>");
            lines.AppendLine("</Product>");
            WriteUpdateInfo(lines.ToString());
        }

        public void WriteUpdateInfo(string content)
        {
            File.WriteAllText(Server.UpdateInfoFile, content);
        }

        public void Dispose()
        {
            Server.Dispose();
            container.Dispose();
            // The folder is deleted last, after the server that serves its file and the container
            // that writes there are gone.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// This is a product setting holding the test folder, registered as both application data
        /// paths.
        /// </summary>
        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
