// Stand-in for an IP camera's storage CGIs (disks.cgi, shares.cgi) as the camera answers the Telvonex.Vapix disk and share clients.
using System.Linq;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// disks.cgi?action=list | capabilities&amp;diskid= (viewers), mount, unmount, format&amp;filesystem= (administrators);
    /// shares.cgi?action=list (viewers), add, modify&amp;id=, bind&amp;id=, unbind&amp;id=, test (administrators). Answers XML
    /// documents from the camera's disks and shares (<see cref="StandInDevice.Disks"/>, <see cref="StandInDevice.CameraShares"/>);
    /// a request the camera cannot do is answered 400 with "# Error: why".
    /// </summary>
    internal static class StorageCgi
    {
        public const string DisksPath = "disks.cgi";
        public const string SharesPath = "shares.cgi";

        public static string RightsFor(string action)
        {
            return action == "list" || action == "capabilities" ? "viewer" : "admin";
        }

        public static HttpResponse Disks(StandInDevice device, HttpRequest request, string action)
        {
            var diskId = request.QueryValue("diskid");
            switch (action)
            {
                case "list":
                    // FreeSize always equals TotalSize, and Full, Locked and ReadOnly are always
                    // no, so a filled, locked or read-only disk never shows here, unlike a camera,
                    // which reports its disk's actual free space and state.
                    return Xml(new XElement("Disks", device.Disks.Select(disk => new XElement("Disk",
                        new XAttribute("Id", disk.Id),
                        new XAttribute("Name", disk.Id == "NetworkShare" ? "Network share" : "SD card"),
                        new XAttribute("Group", disk.Group),
                        new XAttribute("Status", disk.Status),
                        new XAttribute("FileSystem", disk.FileSystem),
                        new XAttribute("TotalSize", disk.Size),
                        new XAttribute("FreeSize", disk.Size),
                        new XAttribute("Full", "no"),
                        new XAttribute("Locked", "no"),
                        new XAttribute("ReadOnly", "no")))));
                case "capabilities":
                    var disk = device.FindDisk(diskId);
                    if (disk == null)
                    {
                        return HttpResponse.BadRequest("# Error: no disk " + diskId);
                    }

                    var fileSystems = disk.Id == "NetworkShare" ? new[] { "cifs" } : StandInDisk.SDCardFileSystems;
                    return Xml(new XElement("Capabilities", fileSystems.Select(name => new XElement("FileSystem", new XAttribute("Name", name)))));
                case "mount":
                    return Done(device.MountDisk(diskId));
                case "unmount":
                    return Done(device.UnmountDisk(diskId));
                case "format":
                    return Done(device.FormatDisk(diskId, request.QueryValue("filesystem")));
                default:
                    return HttpResponse.BadRequest("# Error: unknown action '" + action + "'");
            }
        }

        public static HttpResponse Shares(StandInDevice device, HttpRequest request, string action)
        {
            var id = request.QueryValue("id");
            switch (action)
            {
                case "list":
                    return Xml(new XElement("Shares", device.CameraShares.Select(share => new XElement("Share",
                        new XAttribute("Id", share.Id),
                        new XAttribute("NiceName", share.NiceName ?? string.Empty),
                        new XAttribute("Address", share.Address),
                        new XAttribute("Share", share.Share),
                        new XAttribute("User", share.UserName ?? string.Empty),
                        new XAttribute("Bound", share.IsBound ? "yes" : "no"),
                        share.IsBound ? new XAttribute("DiskId", "NetworkShare") : null))));
                case "add":
                    return ShareAnswer(request, () => device.AddShare(Q(request, "nicename"), Q(request, "address"), Q(request, "share"), Q(request, "user"), Q(request, "pwd")));
                case "modify":
                    return ShareAnswer(request, () => device.ModifyShare(id, Q(request, "nicename"), Q(request, "address"), Q(request, "share"), Q(request, "user"), Q(request, "pwd")) ? id : null);
                case "bind":
                    var diskId = device.BindShare(id);
                    return diskId == null ? HttpResponse.BadRequest("# Error: no share " + id) : Xml(new XElement("Bound", new XAttribute("DiskId", diskId)));
                case "unbind":
                    return Done(device.UnbindShare(id) ? null : "no bound share " + id);
                case "test":
                    return Xml(new XElement("Test", new XAttribute("Result", device.TestShare(Q(request, "address"), Q(request, "share"), Q(request, "user"), Q(request, "pwd")))));
                default:
                    return HttpResponse.BadRequest("# Error: unknown action '" + action + "'");
            }
        }

        private static HttpResponse ShareAnswer(HttpRequest request, System.Func<string> change)
        {
            if (string.IsNullOrWhiteSpace(Q(request, "address")) || string.IsNullOrWhiteSpace(Q(request, "share")))
            {
                return HttpResponse.BadRequest("# Error: a share needs an address and a share name");
            }

            var id = change();
            return id == null ? HttpResponse.BadRequest("# Error: no share " + request.QueryValue("id")) : Xml(new XElement("Share", new XAttribute("Id", id)));
        }

        private static string Q(HttpRequest request, string name)
        {
            return request.QueryValue(name) ?? string.Empty;
        }

        private static HttpResponse Done(string error)
        {
            return error == null ? Xml(new XElement("Done")) : HttpResponse.BadRequest("# Error: " + error);
        }

        private static HttpResponse Xml(XElement element)
        {
            return HttpResponse.Text(element.ToString(), contentType: "text/xml; charset=utf-8");
        }
    }
}
