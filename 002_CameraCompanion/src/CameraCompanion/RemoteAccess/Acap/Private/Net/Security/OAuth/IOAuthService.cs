/*
 * Logs in with a user name and password and returns TokenCredentials.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security.OAuth
{
    using Telvonex.Web.OAuth;
    using System.Threading.Tasks;

    internal interface IOAuthService
    {
        Task<TokenCredentials> LogInAsync(string userName, string password);
    }
}
