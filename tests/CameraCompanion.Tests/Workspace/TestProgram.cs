using System;
using System.IO;
using Autofac;
using Common.Settings;

namespace CameraCompanion.Tests.Workspace
{
    /// <summary>
    /// The program's container as the program builds it, with its application and user data in a folder of the test.
    /// </summary>
    internal sealed class TestProgram : IDisposable
    {
        private readonly string folder;
        /// <summary>
        /// Only the program that created the folder deletes it. A restarted program shares the
        /// folder and leaves it in place.
        /// </summary>
        private readonly bool ownsFolder;
        private readonly IContainer container;

        public TestProgram()
            : this(Path.Combine(Path.GetTempPath(), "cc-workspace-" + Guid.NewGuid().ToString("N")), true)
        {
        }

        private TestProgram(string folder, bool ownsFolder)
        {
            this.folder = folder;
            this.ownsFolder = ownsFolder;
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // Registered after the module so these paths replace the module's own. Both
            // application data paths point at the test's folder.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            container = builder.Build();
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        /// <summary>
        /// Ends this program and starts it again on the same data.
        /// </summary>
        public TestProgram Restart()
        {
            // The old container is ended before a new one is built on the same folder. The
            // returned program does not own the folder.
            container.Dispose();
            return new TestProgram(folder, false);
        }

        public void Dispose()
        {
            container.Dispose();
            if (ownsFolder && Directory.Exists(folder))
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
