using System;
using System.IO;
using Autofac;
using Common.Settings;

namespace CameraCompanion.Tests.SetupWizard
{
    /// <summary>
    /// The program's container with its application data in a folder of the test, started again on the same folder each
    /// time <see cref="Start"/> is called. Its settings are the program's own: the cameras' administrator user is the
    /// program's admin user, which the install adds to the cameras.
    /// </summary>
    internal sealed class WizardProgram : IDisposable
    {
        /// <summary>
        /// A new folder per instance keeps tests from sharing application data.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-wizard-" + Guid.NewGuid().ToString("N"));
        private IContainer container;

        public WizardProgram()
        {
            Start();
        }

        public WizardProgram Start()
        {
            // The old container is disposed before a new one is built on the same folder, so a
            // test can check what survives a restart.
            container?.Dispose();
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // Registered after the module so these paths take precedence over the module's, as
            // Autofac uses the last registration.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            container = builder.Build();
            return this;
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public void Dispose()
        {
            // The container is disposed before its folder is deleted.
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
    }
}
