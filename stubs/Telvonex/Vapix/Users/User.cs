// Stand-in for the maker's library Telvonex.Vapix: a user account of a device.
namespace Telvonex.Vapix.Users
{
    public class User
    {
        public User(string name, UserGroup group, bool hasPtzPrivileges, string password, string comment = null)
        {
            Name = name;
            Group = group;
            HasPtzPrivileges = hasPtzPrivileges;
            Password = password;
            Comment = comment;
        }

        public string Name { get; private set; }

        public UserGroup Group { get; private set; }

        public bool HasPtzPrivileges { get; private set; }

        /// <summary>The password to set; a device never lists it (null).</summary>
        public string Password { get; private set; }

        public string Comment { get; private set; }
    }
}
