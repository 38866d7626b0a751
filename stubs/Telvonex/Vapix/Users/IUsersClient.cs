// Stand-in for the maker's library Telvonex.Vapix: a device's user accounts.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Users
{
    public interface IUsersClient
    {
        Task<IList<User>> ListAllUsersAsync(VapixDevice device);

        /// <summary>Adds the account; a <see cref="VapixException"/> when the device refuses it (one of that name exists).</summary>
        Task AddUserAsync(VapixDevice device, User user);

        /// <summary>Sets the account's password, group, PTZ right and comment; a <see cref="VapixException"/> when the device has no such account.</summary>
        Task UpdateUserAsync(VapixDevice device, User user);

        /// <summary>Removes the account; a <see cref="VapixException"/> when the device has no such account.</summary>
        Task RemoveUserAsync(VapixDevice device, string userName);
    }
}
