using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DeviceStandIn
{
    /// <summary>
    /// One played device (a camera or a NAS): what devices.json says of it, the port it answers on, and its
    /// parameters, kept in memory and changed by the requests that set them.
    /// </summary>
    public sealed class StandInDevice
    {
        public const string CameraKind = "camera";
        public const string NasKind = "nas";

        private readonly object sync = new object();
        private readonly OrderedDictionary<string, string> parameters = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, IList<KeyValuePair<string, string>>> templates;

        internal StandInDevice(string kind, string serialNumber, string manufacturer, string model, string friendlyName, string firmware,
            IPAddress address, IList<StandInUser> users, IEnumerable<KeyValuePair<string, string>> parameters,
            Dictionary<string, IList<KeyValuePair<string, string>>> templates, IList<string> shares, byte[] snapshotColor)
        {
            Kind = kind;
            SerialNumber = serialNumber;
            Manufacturer = manufacturer;
            Model = model;
            FriendlyName = friendlyName;
            Firmware = firmware;
            IPAddress = address;
            Users = users.ToList();
            Shares = shares.ToList();
            SnapshotColor = snapshotColor;
            this.templates = new Dictionary<string, IList<KeyValuePair<string, string>>>(templates, StringComparer.OrdinalIgnoreCase);
            foreach (var parameter in parameters)
            {
                this.parameters[parameter.Key] = parameter.Value;
            }
        }

        /// <summary>"camera" or "nas".</summary>
        public string Kind { get; }

        public bool IsCamera => Kind == CameraKind;

        public string SerialNumber { get; }

        public string Manufacturer { get; }

        public string Model { get; }

        public string FriendlyName { get; }

        public string Firmware { get; }

        /// <summary>The address the device answers on (127.0.0.1 unless devices.json gives another loopback address).</summary>
        public string Address => IPAddress.ToString();

        /// <summary>Its HTTP port, chosen free at start.</summary>
        public int Port { get; internal set; }

        public Uri BaseUri => new Uri("http://" + Address + ":" + Port + "/");

        /// <summary>The UPnP description document that its SSDP answers point at (LOCATION).</summary>
        public Uri DescriptionUri => new Uri(BaseUri, DeviceDescription.Path);

        public IReadOnlyList<StandInUser> Users { get; }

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

        /// <summary>Sets the parameters that exist; returns the names that do not.</summary>
        internal IList<string> UpdateParameters(IList<KeyValuePair<string, string>> values)
        {
            lock (sync)
            {
                var unknown = new List<string>();
                foreach (var value in values)
                {
                    var name = StripRoot(value.Key);
                    if (parameters.ContainsKey(name))
                    {
                        parameters[name] = value.Value;
                    }
                    else
                    {
                        unknown.Add(value.Key);
                    }
                }

                return unknown;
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
                if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(template) || !templates.TryGetValue(template, out defaults))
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

        /// <summary>Removes the groups ("Motion.M0"); returns the groups that did not exist, removing nothing then.</summary>
        internal IList<string> RemoveGroups(IList<string> groups)
        {
            lock (sync)
            {
                var missing = groups.Where(group => !parameters.Keys.Any(name => IsInGroup(name, StripRoot(group)))).ToList();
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

        internal StandInUser FindUser(string name)
        {
            return Users.FirstOrDefault(user => user.Name == name);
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

        private static string StripRoot(string name)
        {
            return name.StartsWith("root.", StringComparison.OrdinalIgnoreCase) ? name.Substring(5) : name;
        }
    }
}
