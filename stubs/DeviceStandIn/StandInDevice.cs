// Stand-in for one network device (an IP camera or a NAS): its identity, users and parameters as the device keeps them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DeviceStandIn
{
    /// <summary>
    /// One played device (a camera or a NAS): what devices.json says of it, the port it answers on, and its users and
    /// parameters, kept in memory and changed by the requests that set them. Like a camera, it refuses to change its
    /// read-only parameters (<see cref="ReadOnlyGroups"/>); a test that needs another value sets it with
    /// <see cref="SetParameter"/>.
    /// </summary>
    public sealed partial class StandInDevice
    {
        public const string CameraKind = "camera";
        public const string NasKind = "nas";

        /// <summary>The groups of parameters that a camera only reports: no request changes, adds or removes them.</summary>
        public static readonly IReadOnlyList<string> ReadOnlyGroups = new[] { "Properties", "Brand" };

        private readonly object sync = new object();
        private readonly List<StandInUser> users;
        private readonly List<StandInApplication> applications;
        private string remoteAccessFolder;
        private readonly string firmware;
        /// <summary>
        /// Kept only in memory, so each start of the network plays devices.json's values again,
        /// whereas a camera keeps the parameters it was set to across restarts.
        /// </summary>
        private readonly OrderedDictionary<string, string> parameters = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, IList<KeyValuePair<string, string>>> templates;

        internal StandInDevice(string kind, string serialNumber, string manufacturer, string model, string friendlyName, string firmware,
            IPAddress address, IList<StandInUser> users, IEnumerable<KeyValuePair<string, string>> parameters,
            Dictionary<string, IList<KeyValuePair<string, string>>> templates, IList<string> shares, byte[] snapshotColor,
            IList<StandInApplication> applications)
        {
            Kind = kind;
            SerialNumber = serialNumber;
            Manufacturer = manufacturer;
            Model = model;
            FriendlyName = friendlyName;
            this.firmware = firmware;
            IPAddress = address;
            this.users = users.ToList();
            this.applications = applications.ToList();
            Shares = shares.ToList();
            SnapshotColor = snapshotColor;
            this.templates = new Dictionary<string, IList<KeyValuePair<string, string>>>(templates, StringComparer.OrdinalIgnoreCase);
            foreach (var parameter in parameters)
            {
                this.parameters[parameter.Key] = parameter.Value;
            }

            InitializeRemoteAccess();
        }

        /// <summary>"camera" or "nas".</summary>
        public string Kind { get; }

        public bool IsCamera => Kind == CameraKind;

        public string SerialNumber { get; }

        public string Manufacturer { get; }

        public string Model { get; }

        public string FriendlyName { get; }

        /// <summary>The firmware version it runs (Properties.Firmware.Version: firmwareupgrade.cgi changes it).</summary>
        public string Firmware => GetParameter("Properties.Firmware.Version") ?? firmware;

        /// <summary>The address the device answers on (127.0.0.1 unless devices.json gives another loopback address).</summary>
        public string Address => IPAddress.ToString();

        /// <summary>Its HTTP port, chosen free at start.</summary>
        public int Port { get; internal set; }

        public Uri BaseUri => new Uri("http://" + Address + ":" + Port + "/");

        /// <summary>The UPnP description document that its SSDP answers point at (LOCATION).</summary>
        public Uri DescriptionUri => new Uri(BaseUri, DeviceDescription.Path);

        /// <summary>The device's user accounts now (a copy: requests add, change and remove accounts).</summary>
        public IReadOnlyList<StandInUser> Users
        {
            get
            {
                lock (sync)
                {
                    return users.ToList();
                }
            }
        }

        /// <summary>The camera's installed applications (ACAPs) now (a copy: requests upload, start, stop and remove them).</summary>
        public IReadOnlyList<StandInApplication> Applications
        {
            get
            {
                lock (sync)
                {
                    return applications.ToList();
                }
            }
        }

        /// <summary>
        /// The web services' folder that the camera's Remote Access ACAP reports its version to when it runs (see
        /// <see cref="RemoteAccessReport"/>); null: it reports nowhere.
        /// </summary>
        internal string RemoteAccessFolder
        {
            set
            {
                lock (sync)
                {
                    remoteAccessFolder = value;
                    RemoteAccessReport.Write(value, SerialNumber, applications.FirstOrDefault(a => a.Name == RemoteAccessReport.ApplicationName));
                }
            }
        }

        /// <summary>The NAS's shares (names); empty for a camera.</summary>
        public IReadOnlyList<string> Shares { get; }

        /// <summary>The credentials of the device's first admin user.</summary>
        public NetworkCredential AdminCredentials
        {
            get
            {
                var admin = Users.First(user => user.Group == "admin");
                return new NetworkCredential(admin.Name, admin.Password);
            }
        }

        /// <summary>The UPnP unique device name.</summary>
        public string UniqueDeviceName => "uuid:Upnp-" + Model + "-1_0-" + SerialNumber.ToLowerInvariant();

        internal IPAddress IPAddress { get; }

        internal byte[] SnapshotColor { get; }

        internal ConcurrentDictionary<string, bool> DigestNonces { get; } = new ConcurrentDictionary<string, bool>();

        /// <summary>The current value of a parameter (a name such as "Properties.System.SerialNumber"), or null.</summary>
        public string GetParameter(string name)
        {
            lock (sync)
            {
                string value;
                return parameters.TryGetValue(StripRoot(name), out value) ? value : null;
            }
        }

        /// <summary>
        /// Sets a parameter in the device's own state, as other firmware or settings made on the device would, read-only
        /// ones included (no request can); adds it when the device lacks it.
        /// </summary>
        public void SetParameter(string name, string value)
        {
            lock (sync)
            {
                parameters[StripRoot(name)] = value;
            }

            AfterParameterSet(StripRoot(name));
        }

        /// <summary>
        /// The parameters in the given groups ("Brand", "Image.I0.Name", "Image.*.Enabled"), in the device's order, or all
        /// of them when no group is given; the groups that match nothing are added to <paramref name="missingGroups"/>.
        /// </summary>
        internal IList<KeyValuePair<string, string>> ListParameters(IList<string> groups, IList<string> missingGroups)
        {
            lock (sync)
            {
                if (groups.Count == 0)
                {
                    return parameters.ToList();
                }

                var listed = new List<KeyValuePair<string, string>>();
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var group in groups.Select(StripRoot))
                {
                    var matches = parameters.Where(parameter => IsInGroup(parameter.Key, group)).ToList();
                    if (matches.Count == 0)
                    {
                        missingGroups.Add(group);
                    }

                    listed.AddRange(matches.Where(parameter => names.Add(parameter.Key)));
                }

                return listed;
            }
        }

        /// <summary>
        /// Sets the parameters that exist and may be changed; returns an error for each of the others (unknown or
        /// read-only), which keep their value.
        /// </summary>
        internal IList<string> UpdateParameters(IList<KeyValuePair<string, string>> values)
        {
            lock (sync)
            {
                var errors = new List<string>();
                foreach (var value in values)
                {
                    var name = StripRoot(value.Key);
                    if (IsReadOnly(name))
                    {
                        errors.Add("Error setting '" + value.Key + "': the parameter is read-only.");
                    }
                    else if (parameters.ContainsKey(name))
                    {
                        parameters[name] = value.Value;
                    }
                    else
                    {
                        errors.Add("Error setting '" + value.Key + "'.");
                    }
                }

                return errors;
            }
        }

        /// <summary>
        /// Adds a new instance of <paramref name="template"/> to <paramref name="group"/> (for example "M" + the lowest
        /// free number to group "Motion" for template "motion"), with the template's defaults and the given values,
        /// named "Group.M.Name" in the request. Returns the new instance's name, or null with an error.
        /// </summary>
        internal string AddGroup(string group, string template, IList<KeyValuePair<string, string>> values, out string error)
        {
            lock (sync)
            {
                group = StripRoot(group);
                IList<KeyValuePair<string, string>> defaults;
                if (string.IsNullOrEmpty(group) || IsReadOnly(group) || string.IsNullOrEmpty(template) || !templates.TryGetValue(template, out defaults))
                {
                    error = "Error adding group '" + group + "' from template '" + template + "'";
                    return null;
                }

                var letter = char.ToUpperInvariant(template[0]).ToString();
                var placeholder = group + "." + letter + ".";
                var instanceValues = new List<KeyValuePair<string, string>>(defaults);
                foreach (var value in values)
                {
                    var name = StripRoot(value.Key);
                    if (!name.StartsWith(placeholder, StringComparison.OrdinalIgnoreCase)
                        || !defaults.Any(d => string.Equals(d.Key, name.Substring(placeholder.Length), StringComparison.OrdinalIgnoreCase)))
                    {
                        error = "Error adding group '" + group + "': unknown parameter '" + value.Key + "'";
                        return null;
                    }

                    instanceValues.Add(new KeyValuePair<string, string>(name.Substring(placeholder.Length), value.Value));
                }

                var number = 0;
                while (parameters.Keys.Any(name => IsInGroup(name, group + "." + letter + number)))
                {
                    number++;
                }

                var instance = letter + number;
                foreach (var value in instanceValues)
                {
                    parameters[group + "." + instance + "." + value.Key] = value.Value;
                }

                error = null;
                return instance;
            }
        }

        /// <summary>
        /// Removes the groups ("Motion.M0"); returns the groups that did not exist or are read-only, removing nothing then.
        /// </summary>
        internal IList<string> RemoveGroups(IList<string> groups)
        {
            lock (sync)
            {
                var missing = groups.Where(group => IsReadOnly(StripRoot(group)) || !parameters.Keys.Any(name => IsInGroup(name, StripRoot(group)))).ToList();
                if (missing.Count == 0)
                {
                    foreach (var group in groups)
                    {
                        foreach (var name in parameters.Keys.Where(name => IsInGroup(name, StripRoot(group))).ToList())
                        {
                            parameters.Remove(name);
                        }
                    }
                }

                return missing;
            }
        }

        /// <summary>
        /// Installs an application in the camera's own state, as one installed earlier by other means would be: replaces one
        /// of the same name; a running Remote Access ACAP reports its version.
        /// </summary>
        public void SetApplication(string name, string version, string architecture, bool running)
        {
            InstallApplication(new StandInApplication(name, null, version, architecture, running));
        }

        /// <summary>Installs an uploaded application, in place of one of the same name.</summary>
        internal void InstallApplication(StandInApplication application)
        {
            lock (sync)
            {
                applications.RemoveAll(installed => installed.Name == application.Name);
                applications.Add(application);
                RemoteAccessReport.Write(remoteAccessFolder, SerialNumber, application);
                RemoteAccessApplicationChanged();
            }
        }

        /// <summary>
        /// Starts, stops or removes an application; returns null, or the camera's error code: 4 no such application, 6 already
        /// running, 7 not running, 10 an unknown action.
        /// </summary>
        internal string ControlApplication(string action, string name)
        {
            lock (sync)
            {
                var index = applications.FindIndex(application => application.Name == name);
                if (index < 0)
                {
                    return "4";
                }

                var application = applications[index];
                switch (action)
                {
                    case "start":
                        if (application.IsRunning)
                        {
                            return "6";
                        }

                        applications[index] = application.WithRunning(true);
                        RemoteAccessReport.Write(remoteAccessFolder, SerialNumber, applications[index]);
                        RemoteAccessApplicationChanged();
                        return null;
                    case "stop":
                        if (!application.IsRunning)
                        {
                            return "7";
                        }

                        applications[index] = application.WithRunning(false);
                        RemoteAccessApplicationChanged();
                        return null;
                    case "remove":
                        applications.RemoveAt(index);
                        RemoteAccessApplicationChanged();
                        return null;
                    default:
                        return "10";
                }
            }
        }

        internal StandInUser FindUser(string name)
        {
            lock (sync)
            {
                return users.FirstOrDefault(user => user.Name == name);
            }
        }

        /// <summary>Adds an account; returns an error when one of that name exists.</summary>
        internal string AddUser(StandInUser user)
        {
            lock (sync)
            {
                if (users.Any(existing => existing.Name == user.Name))
                {
                    return "the user '" + user.Name + "' already exists.";
                }

                users.Add(user);
                return null;
            }
        }

        /// <summary>
        /// Changes an account: what <paramref name="change"/> makes of the present one takes its place. Returns an error
        /// when there is no account of that name.
        /// </summary>
        internal string UpdateUser(string name, Func<StandInUser, StandInUser> change)
        {
            lock (sync)
            {
                var index = users.FindIndex(user => user.Name == name);
                if (index < 0)
                {
                    return "no user '" + name + "'.";
                }

                users[index] = change(users[index]);
                return null;
            }
        }

        /// <summary>Removes an account; returns an error when there is no account of that name.</summary>
        internal string RemoveUser(string name)
        {
            lock (sync)
            {
                return users.RemoveAll(user => user.Name == name) == 0 ? "no user '" + name + "'." : null;
            }
        }

        public override string ToString()
        {
            return Kind + " " + Model + " " + SerialNumber + " at " + BaseUri;
        }

        /// <summary>True when the parameter is the group or lies in it; a "*" in the group stands for one level.</summary>
        private static bool IsInGroup(string name, string group)
        {
            var nameParts = name.Split('.');
            var groupParts = group.Split('.');
            if (groupParts.Length > nameParts.Length)
            {
                return false;
            }

            for (var i = 0; i < groupParts.Length; i++)
            {
                if (groupParts[i] != "*" && !string.Equals(groupParts[i], nameParts[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsReadOnly(string name)
        {
            return ReadOnlyGroups.Any(group => IsInGroup(name, group));
        }

        private static string StripRoot(string name)
        {
            return name.StartsWith("root.", StringComparison.OrdinalIgnoreCase) ? name.Substring(5) : name;
        }
    }
}
