using System;
using System.IO;
using System.Net;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Sites;
using Common.Settings;
using DeviceStandIn;
using Telvonex.UI.UIDispatcher;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The program's container for the recordings workspace's view models: its application data in a folder of the test,
    /// a current site, and a UI dispatcher that runs the work at once (the one part of the UI boundary a test replaces).
    /// The stand-in network's cameras are handed to the view models as the site's camera list hands them on.
    /// </summary>
    internal sealed class RecordingsProgram : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-recordings-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;

        public RecordingsProgram()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            builder.RegisterType<ImmediateDispatcher>().As<IDispatcherService>();
            container = builder.Build();
            container.Resolve<ISiteService>().AddNewCurrentSite("site");
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public static Camera CameraOf(StandInDevice device, string name)
        {
            return new Camera(new CameraId(Guid.NewGuid()), name, device.Address, device.Port, device.SerialNumber, device.AdminCredentials, 0);
        }

        public void Dispose()
        {
            container.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }

        private class ImmediateDispatcher : IDispatcherService
        {
            public void DispatchOnUIThread(Action action)
            {
                action();
            }

            public T DispatchOnUIThread<T>(Func<T> function)
            {
                return function();
            }

            public void BeginDispatchOnUIThread(Action action)
            {
                action();
            }

            public System.Threading.Tasks.Task DispatchOnUIThreadAsync(Action action)
            {
                action();
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }
    }
}
