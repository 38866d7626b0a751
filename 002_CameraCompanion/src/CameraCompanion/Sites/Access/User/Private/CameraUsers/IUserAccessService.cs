/*
 * Manages operator and viewer accounts for the site. It reads account states, adds or updates an
 * account with a password and a PTZ access flag, or removes the account. Every call returns an
 * AccountOperationResult.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    using System.Threading.Tasks;

    using Sites.Access.Password;

    internal interface IUserAccessService
    {
        Task<UserAccounts> GetAccountStatesAsync();
        Task<AccountOperationResult> AddOrUpdateOperatorAccountAsync(string newPassword, bool hasPtzAccess);
        Task<AccountOperationResult> AddOrUpdateViewerAccountAsync(string newPassword, bool hasPtzAccess);
        Task<AccountOperationResult> RemoveOperatorAccountAsync();
        Task<AccountOperationResult> RemoveViewerAccountAsync();
    }
}
