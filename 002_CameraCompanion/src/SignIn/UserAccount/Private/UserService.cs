/*
 * Reads the signed-in user's account with the stored token credentials and returns its e-mail and
 * name. Whenever the account cannot be read, the caller gets a UserAccountInfo whose fields are
 * all empty strings instead of an exception.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Web;
using Telvonex.Web.Account;
using CameraCompanion.SignIn.OAuth;

namespace CameraCompanion.SignIn.UserAccount.Private
{
    /// <summary>
    /// Reads the signed-in user's account from the maker's web services with the stored token credentials.
    /// </summary>
    internal class UserService : IUserService
    {
        private readonly IAccountClient accountClient;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public UserService(IAccountClient accountClient, ITokenCredentialsService tokenCredentialsService)
        {
            this.accountClient = accountClient;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task<UserAccountInfo> GetUserAccountInfoAsync(CancellationToken ct)
        {
            var credentials = tokenCredentialsService.GetCredentials();
            // No stored credentials means the user is not signed in, so no web request is made.
            if (credentials == null)
            {
                Log.Info("Not signed in to SolmeBex");
                return new UserAccountInfo(null, null, null);
            }

            try
            {
                // Only TelvonexWebException is caught here; cancellation through ct and any other
                // exception reach the caller.
                var account = await accountClient.GetUserAccountAsync(credentials, ct);
                return new UserAccountInfo(account.Email, account.FirstName, account.LastName);
            }
            catch (TelvonexWebException ex)
            {
                Log.Warn("Could not get the user account from SolmeBex. {0}", ex);
                return new UserAccountInfo(null, null, null);
            }
        }
    }
}
