// Stand-in for an application (ACAP) installed on an IP camera, as the camera keeps it.
namespace DeviceStandIn
{
    /// <summary>
    /// An application installed on a stand-in camera: its name (the package name that requests name it), its name for
    /// people, version, the architecture its package was built for, and whether it runs. A change replaces it in the
    /// camera's list.
    /// </summary>
    public sealed class StandInApplication
    {
        internal StandInApplication(string name, string niceName, string version, string architecture, bool isRunning)
        {
            Name = name;
            NiceName = niceName ?? name;
            Version = version;
            Architecture = architecture;
            IsRunning = isRunning;
        }

        public string Name { get; }

        public string NiceName { get; }

        public string Version { get; }

        public string Architecture { get; }

        public bool IsRunning { get; }

        internal StandInApplication WithRunning(bool running)
        {
            return new StandInApplication(Name, NiceName, Version, Architecture, running);
        }

        public override string ToString()
        {
            return Name + " " + Version + (IsRunning ? " (running)" : " (stopped)");
        }
    }
}
