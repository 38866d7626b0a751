// Stand-in for an IP camera's record/list.cgi: the recordings on the camera's disks.
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// record/list.cgi?diskid=...: the camera's recordings on that disk, as &lt;Recordings&gt;&lt;Recording RecordingId
    /// DiskId StartTime StopTime/&gt;&lt;/Recordings&gt;. The stand-in camera keeps no recorded video, so a disk it has
    /// holds no recordings; a disk it does not have is refused (400).
    /// </summary>
    internal static class RecordListCgi
    {
        public const string Path = "record/list.cgi";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var diskId = request.QueryValue("diskid");
            if (diskId != null && device.FindDisk(diskId) == null)
            {
                return HttpResponse.BadRequest("No disk " + diskId);
            }

            var xml = new StringBuilder();
            xml.Append("<Recordings>");
            xml.Append("</Recordings>");
            return HttpResponse.Text(xml.ToString(), contentType: "text/xml");
        }
    }
}
