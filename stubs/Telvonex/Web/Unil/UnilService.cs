// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Unil): creates the user account of a device (a "unil" user) for
// the signed-in user, with the site's application certificate. The service is not rebuilt: its record is kept in the web
// services' folder (Unil/<SERIAL>.json: user name, password, salt, the ACAP's signature, the account and the certificate).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Web.OAuth;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Unil
{
    public interface IUnilService
    {
        Task<UnilUser> CreateUnilUserAsync(CreateUserParameters parameters, X509Certificate2 clientCertificate, TokenCredentials credentials, CancellationToken ct);
    }

    public class UnilService : IUnilService
    {
        private readonly ITelvonexWebServiceHostsService hostsService;

        public UnilService(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<UnilUser> CreateUnilUserAsync(CreateUserParameters parameters, X509Certificate2 clientCertificate, TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            Parameter.RequiresNotNull(clientCertificate, nameof(clientCertificate));

            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromHosts(hostsService);
                var account = folder.Authenticate(credentials);
                var user = new StoredUnilUser
                {
                    UserName = "unil-" + parameters.SerialNumber.Value.ToLowerInvariant(),
                    SerialNumber = parameters.SerialNumber.Value,
                    Password = parameters.Password,
                    Salt = parameters.Salt,
                    Signature = Convert.ToBase64String(parameters.Signature),
                    Account = account.Email,
                    ApplicationCertificate = clientCertificate.Thumbprint
                };
                folder.Write(Path.Combine(UnilFolder, WebServicesFolder.FileName(user.SerialNumber)), user);
                return new UnilUser(user.UserName);
            }, ct);
        }

        internal const string UnilFolder = "Unil";

        internal class StoredUnilUser
        {
            public string UserName { get; set; }
            public string SerialNumber { get; set; }
            public string Password { get; set; }
            public string Salt { get; set; }
            public string Signature { get; set; }
            public string Account { get; set; }
            public string ApplicationCertificate { get; set; }
        }
    }
}
