// Stand-in for a network device's user account (a camera's or a NAS's), as the device keeps it.
namespace DeviceStandIn
{
    /// <summary>
    /// A user account of a stand-in device: its name, password, group ("admin", "operator" or "viewer"), PTZ right and
    /// comment. A change to an account replaces it in the device's user list.
    /// </summary>
    public sealed class StandInUser
    {
        internal StandInUser(string name, string password, string group, bool hasPtz, string comment = null)
        {
            Name = name;
            Password = password;
            Group = group;
            HasPtz = hasPtz;
            Comment = comment;
        }

        public string Name { get; }

        public string Password { get; }

        public string Group { get; }

        public bool HasPtz { get; }

        public string Comment { get; }

        /// <summary>True when the user's group holds the rights of <paramref name="group"/> (admin above operator above viewer).</summary>
        internal bool HasRightsOf(string group)
        {
            return Level(Group) >= Level(group);
        }

        internal static bool IsGroup(string group)
        {
            return Level(group) > 0;
        }

        private static int Level(string group)
        {
            switch (group)
            {
                case "admin": return 3;
                case "operator": return 2;
                case "viewer": return 1;
                default: return 0;
            }
        }
    }
}
