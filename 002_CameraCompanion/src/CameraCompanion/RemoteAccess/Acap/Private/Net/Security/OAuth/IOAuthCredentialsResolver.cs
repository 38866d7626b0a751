/*
 * Asynchronously gets OAuth credentials from create-user parameters and a client certificate, with
 * a cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security.OAuth
{
    using Telvonex.Web.OAuth;
    using Telvonex.Web.Unil;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IOAuthCredentialsResolver
    {
        Task<OAuthCredentials> GetOAuthCredentialsAsync(CreateUserParameters parameters, X509Certificate2 clientCertificate, CancellationToken ct);
    }
}
