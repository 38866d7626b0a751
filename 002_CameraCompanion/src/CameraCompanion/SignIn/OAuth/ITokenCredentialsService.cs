/*
 * Keeps two separate OAuth token stores, normal and runtime. Each has a presence flag and its own
 * get, store and remove calls, so callers choose the store with each call.
 */
namespace CameraCompanion.SignIn.OAuth
{
    using Telvonex.Web.OAuth;

    public interface ITokenCredentialsService
    {
        bool HasCredentials { get; }
        bool HasRuntimeCredentials { get; }
        TokenCredentials GetCredentials();
        TokenCredentials GetRuntimeCredentials();
        void StoreCredentials(TokenCredentials tokenCredentials);
        void StoreRuntimeCredentials(TokenCredentials tokenCredentials);
        void RemoveCredentials();
        void RemoveRuntimeCredentials();
    }
}
