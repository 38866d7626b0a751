using System;
using System.IO;
using Autofac;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses;
using Common.Help.Private;
using Common.Settings;
using Telvonex.UI.Controls.HelpViewer;

namespace CameraCompanion.Tests.Feedback
{
    /// <summary>
    /// The program's container with its application data in a folder of the test and the web-service hosts setting pointing at
    /// the given address. The help launcher opens the help window on a thread of its own, a window the test host cannot load:
    /// the test's launcher shows nothing.
    /// </summary>
    internal sealed class FeedbackProgram : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-feedback-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;

        public FeedbackProgram(string webServicesHost)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            builder.RegisterType<HelpShown>().As<IHelpLauncherService>();
            container = builder.Build();

            var hosts = new WebServiceHosts { TelvonexWebServiceHosts = new SerializableList<string> { List = { webServicesHost } } };
            Resolve<ISettingsService>().WriteSetting(Resolve<ITelvonexWebServicesSetting>(), hosts);
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public void Dispose()
        {
            container.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private class HelpShown : IHelpLauncherService
        {
            public void ShowHelp(HelpDialogParameters parameters)
            {
            }
        }

        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
