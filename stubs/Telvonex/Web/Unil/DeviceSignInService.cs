// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Unil): signs a device's user account (a "unil" user) in and hands
// out its OAuth credentials. The service is not rebuilt: the user must have been created in the web services' folder
// (Unil/<SERIAL>.json) with that password; the credentials handed out are recorded there (OAuth/Devices/<token>.json).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Unil
{
    public interface IDeviceSignInService
    {
        Task<OAuthCredentials> SignInDeviceAsync(string userName, string password, CancellationToken ct);
    }

    public class DeviceSignInService : IDeviceSignInService
    {
        private readonly ITelvonexWebServiceHostsService hostsService;

        public DeviceSignInService(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<OAuthCredentials> SignInDeviceAsync(string userName, string password, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromHosts(hostsService);
                var user = folder.List(UnilService.UnilFolder)
                    .Select(file => folder.Read<UnilService.StoredUnilUser>(file))
                    .FirstOrDefault(u => u != null && u.UserName == userName);
                if (user == null || user.Password != password)
                {
                    throw new InvalidCredentialsWebException("The device user name or password is not valid.");
                }

                var credentials = new StoredDeviceCredentials
                {
                    Token = NewSecret(),
                    Secret = NewSecret(),
                    UserName = user.UserName,
                    SerialNumber = user.SerialNumber
                };
                folder.Write(Path.Combine("OAuth", "Devices", WebServicesFolder.FileName(credentials.Token)), credentials);
                return new OAuthCredentials(credentials.Token, credentials.Secret);
            }, ct);
        }

        private static string NewSecret()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        internal class StoredDeviceCredentials
        {
            public string Token { get; set; }
            public string Secret { get; set; }
            public string UserName { get; set; }
            public string SerialNumber { get; set; }
        }
    }
}
