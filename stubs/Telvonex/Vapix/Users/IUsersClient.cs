// Stand-in for the maker's library Telvonex.Vapix: a device's user accounts.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Users
{
    public interface IUsersClient
    {
        Task<IList<User>> ListAllUsersAsync(VapixDevice device);
    }
}
