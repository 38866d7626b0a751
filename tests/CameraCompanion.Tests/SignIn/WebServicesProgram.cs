using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses;
using CameraCompanion.SignIn.OAuth;
using CameraCompanion.SignIn.Private;
using CameraCompanion.Sites;
using Common.Settings;
using Telvonex.Web;
using Telvonex.Web.OAuth;

namespace CameraCompanion.Tests.SignIn
{
    /// <summary>
    /// The maker's web services on this machine: a folder of the test with one account in it.
    /// </summary>
    internal sealed class WebServices : IDisposable
    {
        public const string Email = "anna@example.com";
        public const string Password = "anna-secret";

        public WebServices()
        {
            // Each instance gets its own folder under the temp path, so tests running side by side
            // never share accounts.
            Folder = Path.Combine(Path.GetTempPath(), "cc-web-" + Guid.NewGuid().ToString("N"));
            // The folder holds exactly one account, the one that SignInAsync is given in the
            // tests.
            new WebServicesFolder(Folder).AddAccount(Email, Password, "Anna", "Berg");
        }

        public string Folder { get; }

        public void Dispose()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }

    /// <summary>
    /// The program's container with its application data in a folder of the test and the web-service hosts setting pointing
    /// at the web services' folder (or at an address that cannot be reached).
    /// </summary>
    internal sealed class WebServicesProgram : IDisposable
    {
        /// <summary>
        /// The sign-in page's answer is built on this address in CallbackFromSignInPage. Nothing
        /// ever requests it.
        /// </summary>
        private static readonly Uri Callback = new Uri("http://www.vendor.example/");

        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-signin-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;

        public WebServicesProgram(string webServicesHost)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // Both data paths resolve to the test folder, so every setting the program writes
            // lands there and is removed by Dispose. This must be registered before Build.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            container = builder.Build();
            // A new Guid each time, so two programs in one test each have their own site.
            Resolve<ICurrentSite>().Value = new Site("Home", Guid.NewGuid(), null, null);

            // A single host: every web-service request goes to the web services' folder or to the
            // unreachable address.
            var hosts = new WebServiceHosts { TelvonexWebServiceHosts = new SerializableList<string> { List = { webServicesHost } } };
            Resolve<ISettingsService>().WriteSetting(Resolve<ITelvonexWebServicesSetting>(), hosts);
        }

        public static string HostOf(WebServices webServices)
        {
            return new Uri(webServices.Folder + Path.DirectorySeparatorChar).AbsoluteUri;
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public string[] SettingsFiles()
        {
            // Directory.GetFiles throws DirectoryNotFoundException if nothing has been written
            // yet.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
        }

        /// <summary>
        /// Signs in as the sign-in browser does: temporary credentials, the user's e-mail and password given on the sign-in
        /// page, which goes on to the callback address with the verifier, the verifier read from that address and exchanged
        /// for token credentials, which are stored.
        /// </summary>
        public Task SignInAsync(string email, string password)
        {
            return SignInAsync(container, email, password);
        }

        /// <summary>
        /// Signs in, as <see cref="SignInAsync(string, string)"/>, the program of another container.
        /// </summary>
        public static async Task SignInAsync(IComponentContext program, string email, string password)
        {
            var endpoints = program.Resolve<Telvonex.Web.OAuth.ITelvonexOAuthEndpointsService>();
            var oAuth = program.Resolve<IOAuthService>();
            var client = program.Resolve<IClientCredentialsService>().GetClientCredentials();
            // The callback given here is the address the sign-in page goes on to in
            // CallbackFromSignInPage.
            var temporary = await oAuth.AcquireTemporaryCredentialsAsync(await endpoints.GetTemporaryCredentialsEndpointAsync(), client, Callback);

            var verification = program.Resolve<IVerifierParser>().Parse(CallbackFromSignInPage(temporary, email, password));

            // The exchange takes the same client and temporary credentials that produced the
            // verifier.
            var token = await oAuth.AcquireTokenCredentialsAsync(await endpoints.GetTokenCredentialsEndpointAsync(), client, temporary, verification.Verifier);
            program.Resolve<ITokenCredentialsService>().StoreCredentials(token);
        }

        public void Dispose()
        {
            // The container is disposed before the folder holding its settings is deleted.
            container.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The address the sign-in page goes on to when the user signs in there.
        /// </summary>
        private static Uri CallbackFromSignInPage(TemporaryCredentials temporary, string email, string password)
        {
            // The verifier is the base64 of the e-mail and password on two lines. For example,
            // "a@b" and "p" encode "a@b\np". It is escaped because base64 may contain '+', '/' and
            // '='.
            var verifier = Convert.ToBase64String(Encoding.UTF8.GetBytes(email + "\n" + password));
            // Callback ends in "/", so the query follows the root path.
            return new Uri(Callback + "?oauth_token=" + temporary.Token + "&oauth_verifier=" + Uri.EscapeDataString(verifier));
        }

        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
