// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Account): the signed-in user's account (e-mail and name) as the
// maker's web services keep it; here read from the web services' folder (see WebServicesFolder).
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Account
{
    public interface IAccountClient
    {
        Task<UserAccount> GetUserAccountAsync(TokenCredentials credentials, CancellationToken ct);
    }

    public class UserAccount
    {
        public UserAccount(string email, string firstName, string lastName)
        {
            Email = email;
            FirstName = firstName;
            LastName = lastName;
        }

        public string Email { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }
    }

    public class AccountClient : IAccountClient
    {
        private readonly ITelvonexWebServiceHostsService hostsService;

        public AccountClient(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<UserAccount> GetUserAccountAsync(TokenCredentials credentials, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                var account = WebServicesFolder.FromHosts(hostsService).Authenticate(credentials);
                return new UserAccount(account.Email, account.FirstName, account.LastName);
            }, ct);
        }
    }
}
