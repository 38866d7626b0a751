namespace DeviceStandIn
{
    /// <summary>
    /// A user account of a stand-in device: its name, password, group ("admin", "operator" or "viewer") and PTZ right.
    /// </summary>
    public sealed class StandInUser
    {
        internal StandInUser(string name, string password, string group, bool hasPtz)
        {
            Name = name;
            Password = password;
            Group = group;
            HasPtz = hasPtz;
        }

        public string Name { get; }

        public string Password { get; }

        public string Group { get; }

        public bool HasPtz { get; }

        /// <summary>True when the user's group holds the rights of <paramref name="group"/> (admin above operator above viewer).</summary>
        internal bool HasRightsOf(string group)
        {
            return Level(Group) >= Level(group);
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
