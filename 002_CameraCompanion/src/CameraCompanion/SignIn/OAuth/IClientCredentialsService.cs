/*
 * Supplies OAuth ClientCredentials through one getter call.
 */
namespace CameraCompanion.SignIn.OAuth
{
    using Telvonex.Web.OAuth;

    public interface IClientCredentialsService
    {
        ClientCredentials GetClientCredentials();
    }
}
