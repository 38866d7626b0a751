/*
 * Tests sign-in, sign-out, verifier parsing, the removal of token credentials the service refuses,
 * and the reading of the user account. Each test builds a WebServicesProgram whose hosts setting
 * points at the WebServices folder, or at an unreachable address. Sign-in goes through the OAuth
 * steps shown in WebServicesProgram.SignInAsync. There, the verifier is the Base64 of the e-mail
 * and password joined by a newline, so the password decides whether the token exchange succeeds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SignIn;
using CameraCompanion.SignIn.OAuth;
using CameraCompanion.SignIn.Private;
using CameraCompanion.SignIn.UserAccount;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using Xunit;

namespace CameraCompanion.Tests.SignIn
{
    public sealed class SignInTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder holding the
        /// one account, and Dispose deletes it.
        /// </summary>
        private readonly WebServices webServices = new WebServices();

        public void Dispose()
        {
            webServices.Dispose();
        }

        [Fact]
        public async Task SignInStoresTheTokenCredentialsProtectedAndSignOutClearsThemAndTheInternetSites()
        {
            // HostOf makes a file URI of the folder with a trailing separator, which becomes the
            // only web-service host in the program's settings.
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                await program.SignInAsync(WebServices.Email, WebServices.Password);

                var tokens = program.Resolve<ITokenCredentialsService>();
                Assert.True(tokens.HasCredentials);
                var token = tokens.GetCredentials().Token;
                Assert.Equal(32, token.Length);
                // Joins the text of every file under the program's data folder. The stored form of
                // the credentials must not contain the token verbatim.
                Assert.DoesNotContain(token, string.Concat(program.SettingsFiles().Select(File.ReadAllText)));

                var sites = program.Resolve<ISiteService>();
                // Office is given an internet id and a number and Home is not. After sign-out only
                // Home is left, so sign-out drops the site that carries the internet id.
                sites.AddNewSite("Office", "internet-id", 1);
                sites.AddNewSite("Home");
                var signOut = program.Resolve<ISignOutService>();
                var signInPageShown = false;
                // Set before SignOut so the test can see whether signing out asks for the sign-in
                // page.
                signOut.ShowSignInPageAction = () => signInPageShown = true;

                signOut.SignOut();

                Assert.False(tokens.HasCredentials);
                Assert.True(signInPageShown);
                Assert.Equal(new[] { "Home" }, sites.Sites.Select(s => s.Name));
            }
        }

        [Fact]
        public async Task AWrongPasswordOnTheSignInPageGetsNoTokenCredentials()
        {
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                // The verifier carries "wrong" as the password, so the exchange throws before
                // StoreCredentials is reached.
                await Assert.ThrowsAsync<InvalidCredentialsWebException>(() => program.SignInAsync(WebServices.Email, "wrong"));

                Assert.False(program.Resolve<ITokenCredentialsService>().HasCredentials);
            }
        }

        [Fact]
        public void TheVerifierIsReadOnlyFromAnAddressThatCarriesIt()
        {
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                var parser = program.Resolve<IVerifierParser>();

                // The verifier is percent-encoded in the query and must come back unescaped as
                // "a+b==", with the plus kept rather than read as a space.
                var callback = parser.Parse(new Uri("http://www.vendor.example/?oauth_token=abc&oauth_verifier=a%2Bb%3D%3D"));
                // The sign-in page's own address has an oauth_token but no oauth_verifier, so the
                // parse is not successful.
                var signInPage = parser.Parse(new Uri("http://www.vendor.example/authorize?client=acc&oauth_token=abc"));

                Assert.True(callback.IsSuccessful);
                Assert.Equal("a+b==", callback.Verifier);
                Assert.False(signInPage.IsSuccessful);
            }
        }

        [Fact]
        public async Task CredentialsTheServiceRefusesAreRemovedOnSynchronizingButKeptWhenItCannotBeReached()
        {
            // A token of 32 'a' characters that the web services never issued. Its client
            // credentials are null here and are replaced with the program's own when stored.
            var refused = new TokenCredentials(new string('a', 32), "secret", null);
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                var tokens = program.Resolve<ITokenCredentialsService>();
                tokens.StoreCredentials(new TokenCredentials(refused.Token, refused.Secret, program.Resolve<IClientCredentialsService>().GetClientCredentials()));

                await program.Resolve<IInternetSiteSyncService>().SynchronizeAsync(false, CancellationToken.None);

                Assert.False(tokens.HasCredentials);
            }

            // The same stored credentials survive a sync whose host cannot be reached, so only a
            // refusal by the service removes them.
            using (var program = new WebServicesProgram("https://ws01.vendor.example/"))
            {
                var tokens = program.Resolve<ITokenCredentialsService>();
                tokens.StoreCredentials(new TokenCredentials(refused.Token, refused.Secret, program.Resolve<IClientCredentialsService>().GetClientCredentials()));

                await program.Resolve<IInternetSiteSyncService>().SynchronizeAsync(false, CancellationToken.None);

                Assert.True(tokens.HasCredentials);
            }
        }

        [Fact]
        public async Task TheUserAccountIsReadWhenSignedInAndEmptyOtherwise()
        {
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                var users = program.Resolve<IUserService>();
                var before = await users.GetUserAccountInfoAsync(CancellationToken.None);

                await program.SignInAsync(WebServices.Email, WebServices.Password);
                var after = await users.GetUserAccountInfoAsync(CancellationToken.None);

                // The concatenation is empty only if each of the three fields is empty or null
                // before sign-in.
                Assert.Equal(string.Empty, before.Email + before.FirstName + before.LastName);
                Assert.Equal(WebServices.Email, after.Email);
                // The names are those given to the account in the WebServices constructor.
                Assert.Equal("Anna Berg", after.FirstName + " " + after.LastName);
            }
        }
    }
}
