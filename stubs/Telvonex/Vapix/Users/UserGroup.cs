// Stand-in for the maker's library Telvonex.Vapix: the group of a device's user account.
namespace Telvonex.Vapix.Users
{
    public enum UserGroup
    {
        Admin,
        Operator,
        Viewer
    }
}
