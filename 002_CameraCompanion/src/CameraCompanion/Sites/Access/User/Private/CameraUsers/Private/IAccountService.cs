/*
 * Account calls on a device: reading account states, and adding or updating operator and viewer
 * accounts with PTZ access. Removal takes many devices at once and returns a dictionary that maps
 * each device to its own task, so callers can await each device's result separately.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Telvonex.Vapix;

    internal interface IAccountService
    {
        Task<AccountStatesResult> GetAccountStatesAsync(VapixDevice device);

        Task<bool> AddOrUpdateOperatorAccountAsync(VapixDevice device, string newPassword, bool hasPtzAccess);
        Task<bool> AddOrUpdateViewerAccountAsync(VapixDevice device, string newPassword, bool hasPtzAccess);

        Task<Dictionary<VapixDevice, Task<bool>>> RemoveOperatorAccountsAsync(IEnumerable<VapixDevice> vapixDevices);
        Task<Dictionary<VapixDevice, Task<bool>>> RemoveViewerAccountsAsync(IEnumerable<VapixDevice> vapixDevices);
    }
}
