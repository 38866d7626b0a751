// Stand-in for an IP camera's storage as the camera keeps it: its disks (SD cards and the bound network share, each a parameter group
// Storage.S<n> with DiskID, Status, FileSystem, Size, CleanupPolicyActive and CleanupMaxAge) and the network shares it knows, which it
// reaches on the NAS of the same played network at the share's address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        private const string NetworkShareDiskId = "NetworkShare";
        private readonly List<StandInShare> cameraShares = new List<StandInShare>();
        private int nextShareId = 1;

        /// <summary>The devices of the played network (the camera reaches a NAS among them).</summary>
        internal IReadOnlyList<StandInDevice> Neighbours { get; set; }

        /// <summary>The camera's disks now: id, parameter group, status ("mounted", "unmounted"), file system and size in kilobytes.</summary>
        public IReadOnlyList<StandInDisk> Disks
        {
            get
            {
                lock (sync)
                {
                    return parameters.Keys
                        .Where(name => name.StartsWith("Storage.", StringComparison.OrdinalIgnoreCase) && name.EndsWith(".DiskID", StringComparison.OrdinalIgnoreCase))
                        .Select(name => name.Split('.')[1])
                        .Select(group => new StandInDisk(
                            parameters["Storage." + group + ".DiskID"],
                            group,
                            Value("Storage." + group + ".Status") ?? "unmounted",
                            Value("Storage." + group + ".FileSystem") ?? "fat32",
                            long.TryParse(Value("Storage." + group + ".Size"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var size) ? size : 0))
                        .ToList();
                }
            }
        }

        /// <summary>The network shares the camera knows now (a copy).</summary>
        public IReadOnlyList<StandInShare> CameraShares
        {
            get
            {
                lock (sync)
                {
                    return cameraShares.ToList();
                }
            }
        }

        /// <summary>Sets a disk's state (status, file system) as a test needs it.</summary>
        public void SetDisk(string diskId, string status, string fileSystem)
        {
            var disk = Disks.First(d => d.Id == diskId);
            SetParameter("Storage." + disk.Group + ".Status", status);
            SetParameter("Storage." + disk.Group + ".FileSystem", fileSystem);
        }

        internal StandInDisk FindDisk(string diskId)
        {
            return Disks.FirstOrDefault(disk => disk.Id == diskId);
        }

        /// <summary>Mounts the disk: an SD card with a file system, or the bound share when its NAS lets the camera in. Null, or why not.</summary>
        internal string MountDisk(string diskId)
        {
            var disk = FindDisk(diskId);
            if (disk == null)
            {
                return "no disk " + diskId;
            }

            if (disk.Id == NetworkShareDiskId)
            {
                var share = CameraShares.First(s => s.IsBound);
                var result = TestShare(share.Address, share.Share, share.UserName, share.Password);
                if (result != "ok")
                {
                    return "the share cannot be mounted: " + result;
                }
            }

            SetParameter("Storage." + disk.Group + ".Status", "mounted");
            return null;
        }

        internal string UnmountDisk(string diskId)
        {
            var disk = FindDisk(diskId);
            if (disk == null)
            {
                return "no disk " + diskId;
            }

            SetParameter("Storage." + disk.Group + ".Status", "unmounted");
            return null;
        }

        /// <summary>Formats an unmounted SD card. Null, or why not.</summary>
        internal string FormatDisk(string diskId, string fileSystem)
        {
            var disk = FindDisk(diskId);
            if (disk == null || disk.Id == NetworkShareDiskId)
            {
                return "no SD card " + diskId;
            }

            if (disk.Status == "mounted")
            {
                return "the disk is mounted";
            }

            if (!StandInDisk.SDCardFileSystems.Contains(fileSystem))
            {
                return "unknown file system " + fileSystem;
            }

            SetParameter("Storage." + disk.Group + ".FileSystem", fileSystem);
            return null;
        }

        internal string AddShare(string niceName, string address, string share, string userName, string password)
        {
            lock (sync)
            {
                var id = (nextShareId++).ToString(CultureInfo.InvariantCulture);
                cameraShares.Add(new StandInShare(id, niceName, address, share, userName, password, false));
                return id;
            }
        }

        internal bool ModifyShare(string id, string niceName, string address, string share, string userName, string password)
        {
            lock (sync)
            {
                var index = cameraShares.FindIndex(s => s.Id == id);
                if (index < 0)
                {
                    return false;
                }

                cameraShares[index] = new StandInShare(id, niceName, address, share, userName, password, cameraShares[index].IsBound);
                return true;
            }
        }

        /// <summary>Binds the share as the camera's network share disk (unbinding another); its disk id, or null when there is no such share.</summary>
        internal string BindShare(string id)
        {
            lock (sync)
            {
                var index = cameraShares.FindIndex(s => s.Id == id);
                if (index < 0)
                {
                    return null;
                }

                for (var i = 0; i < cameraShares.Count; i++)
                {
                    var s = cameraShares[i];
                    cameraShares[i] = new StandInShare(s.Id, s.NiceName, s.Address, s.Share, s.UserName, s.Password, i == index);
                }

                if (!parameters.ContainsKey("Storage.S9.DiskID"))
                {
                    parameters["Storage.S9.DiskID"] = NetworkShareDiskId;
                    parameters["Storage.S9.Status"] = "unmounted";
                    parameters["Storage.S9.FileSystem"] = "cifs";
                    parameters["Storage.S9.Size"] = "0";
                    parameters["Storage.S9.CleanupPolicyActive"] = "none";
                    parameters["Storage.S9.CleanupMaxAge"] = "0";
                }
                else
                {
                    parameters["Storage.S9.Status"] = "unmounted";
                }

                return NetworkShareDiskId;
            }
        }

        internal bool UnbindShare(string id)
        {
            lock (sync)
            {
                var index = cameraShares.FindIndex(s => s.Id == id && s.IsBound);
                if (index < 0)
                {
                    return false;
                }

                var s = cameraShares[index];
                cameraShares[index] = new StandInShare(s.Id, s.NiceName, s.Address, s.Share, s.UserName, s.Password, false);
                foreach (var name in parameters.Keys.Where(name => name.StartsWith("Storage.S9.", StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    parameters.Remove(name);
                }

                return true;
            }
        }

        /// <summary>
        /// What the camera finds when it tries a share: "contacterror" when no NAS of the network answers at the address, "mounterror"
        /// when the NAS has no such share or refuses the user and password (a NAS lets no anonymous user in), else "ok".
        /// </summary>
        internal string TestShare(string address, string share, string userName, string password)
        {
            var nas = (Neighbours ?? new StandInDevice[0]).FirstOrDefault(device => device.Kind == NasKind
                && (string.Equals(device.Address, address, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(device.FriendlyName, address, StringComparison.OrdinalIgnoreCase)));
            if (nas == null)
            {
                return "contacterror";
            }

            if (!nas.Shares.Contains(share, StringComparer.OrdinalIgnoreCase))
            {
                return "mounterror";
            }

            return nas.Users.Any(user => user.Name == userName && user.Password == password) ? "ok" : "mounterror";
        }

        private string Value(string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>A disk of a camera as it is now.</summary>
    public sealed class StandInDisk
    {
        internal static readonly string[] SDCardFileSystems = { "ext4", "fat32", "vfat", "exfat" };

        internal StandInDisk(string id, string group, string status, string fileSystem, long size)
        {
            Id = id;
            Group = group;
            Status = status;
            FileSystem = fileSystem;
            Size = size;
        }

        public string Id { get; }

        public string Group { get; }

        public string Status { get; }

        public string FileSystem { get; }

        public long Size { get; }
    }

    /// <summary>A network share a camera knows.</summary>
    public sealed class StandInShare
    {
        internal StandInShare(string id, string niceName, string address, string share, string userName, string password, bool isBound)
        {
            Id = id;
            NiceName = niceName;
            Address = address;
            Share = share;
            UserName = userName;
            Password = password;
            IsBound = isBound;
        }

        public string Id { get; }

        public string NiceName { get; }

        public string Address { get; }

        public string Share { get; }

        public string UserName { get; }

        public string Password { get; }

        public bool IsBound { get; }
    }
}
