using System;
using System.IO;
using System.Linq;
using System.Net;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using Common.Settings;
using DeviceStandIn;
using Telvonex.UI.UIDispatcher;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The program's container for the recordings workspace's view models: its application data in a folder of the test,
    /// a current site, and a UI dispatcher that runs the work at once (the one part of the UI boundary a test replaces).
    /// The stand-in network's cameras are handed to the view models as the site's camera list hands them on. Cameras put
    /// in the site are added by a container of their own before, and read back by this one, logged in as the site's
    /// administrator with the stand-in cameras' administrator user and password; until then the work the site's camera
    /// list posts to the UI thread (the workspaces' camera view models, which hold WPF types) is not run, as in a process
    /// without WPF.
    /// </summary>
    internal sealed class RecordingsProgram : IDisposable
    {
        /// <summary>
        /// A new folder per program, so tests running side by side never share application data;
        /// Dispose deletes it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-recordings-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;
        /// <summary>
        /// One dispatcher for the program; only the container built with the immediate dispatcher
        /// gets it.
        /// </summary>
        private readonly TestDispatcher dispatcher = new TestDispatcher();

        public RecordingsProgram(StandInNetwork network = null, params StandInDevice[] siteCameras)
        {
            // No network means no site cameras: one container, a fresh current site, and posted
            // work run at once.
            if (network == null)
            {
                container = Build(true);
                container.Resolve<ISiteService>().AddNewCurrentSite("site");
                dispatcher.RunsPostedWork = true;
                return;
            }

            // The first camera's administrator credentials serve as the site's administrator for
            // every camera.
            var administrator = network.Cameras[0].AdminCredentials;
            // This first container is disposed before the second is built over the same folder, so
            // the second reads back what it saved.
            using (var site = Build(false))
            {
                // The user name is written before the site is created.
                site.Resolve<ISettingsService>().WriteSetting(site.Resolve<IAdminUserNameSetting>(), administrator.UserName);
                site.Resolve<ISiteService>().AddNewCurrentSite("site");
                LogIn(site, administrator);
                // The device's model is used as the camera name, and the camera carries empty
                // credentials.
                site.Resolve<ICameraService>().AddRange(siteCameras.Select(device =>
                    new Camera(new CameraId(Guid.NewGuid()), device.Model, device.Address, device.Port, device.SerialNumber, new NetworkCredential(), 0)).ToList());
            }

            container = Build(true);
            LogIn(container, administrator);
            // Turned on only after log-in: work posted before this point is dropped, not queued
            // for later.
            dispatcher.RunsPostedWork = true;
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        private IContainer Build(bool immediateDispatcher)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // One instance serves both data paths, so both point into the test folder.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            // Without the immediate dispatcher, the container keeps the module's own dispatcher.
            if (immediateDispatcher)
            {
                builder.RegisterInstance(dispatcher).As<IDispatcherService>();
            }

            return builder.Build();
        }

        private static void LogIn(IContainer site, NetworkCredential administrator)
        {
            // Password, then access level, then logged in; the camera service is flagged last.
            site.Resolve<IPasswordService>().SetPassword(administrator.Password, false);
            site.Resolve<ICurrentUserService>().SetCurrentUser(UserAccessLevel.Administrator);
            site.Resolve<ICameraService>().IsLoggedIn = true;
        }

        public static Camera CameraOf(StandInDevice device, string name)
        {
            // Unlike the constructor's cameras, these take the given name and the device's
            // administrator credentials.
            return new Camera(new CameraId(Guid.NewGuid()), name, device.Address, device.Port, device.SerialNumber, device.AdminCredentials, 0);
        }

        public void Dispose()
        {
            container.Dispose();
            // The folder exists only if something was written to it.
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

        private class TestDispatcher : IDispatcherService
        {
            public bool RunsPostedWork { get; set; }

            public void DispatchOnUIThread(Action action)
            {
                // Runs synchronously on the calling thread; nothing is marshalled.
                action();
            }

            public T DispatchOnUIThread<T>(Func<T> function)
            {
                return function();
            }

            public void BeginDispatchOnUIThread(Action action)
            {
                // Work posted while this is off is discarded and never run later.
                if (RunsPostedWork)
                {
                    action();
                }
            }

            public System.Threading.Tasks.Task DispatchOnUIThreadAsync(Action action)
            {
                // The work has already run when the completed task is returned.
                action();
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }
    }
}
