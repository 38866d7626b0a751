/*
 * Fetches UserAccountInfo asynchronously; the call can be cancelled through the token.
 */
namespace CameraCompanion.SignIn.UserAccount
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IUserService
    {
        Task<UserAccountInfo> GetUserAccountInfoAsync(CancellationToken ct);
    }
}
