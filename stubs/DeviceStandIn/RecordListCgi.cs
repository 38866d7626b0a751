// Stand-in for an IP camera's record/list.cgi: the recordings on the camera's disks.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// record/list.cgi[?diskid=&amp;recordingid=&amp;source=&amp;starttime=&amp;stoptime=&amp;maxnumberofresults=&amp;sortorder=ascending|descending]:
    /// the camera's recordings on its mounted disks (see <see cref="StandInDevice.Recordings"/>), those of the disk, video
    /// source (1, 2, ...) and id asked for that overlap the interval (ISO 8601 times), sorted by start time, at most the
    /// number asked for, as &lt;Recordings&gt;&lt;Recording RecordingId DiskId Source StartTime StartTimeLocal StopTime EventId
    /// RecordingStatus Locked&gt;&lt;Video Width Height FrameRate/&gt;&lt;/Recording&gt;&lt;/Recordings&gt; (times in UTC; no StopTime while
    /// it is recording). A disk the camera does not have or an unreadable value is refused (400).
    /// </summary>
    internal static class RecordListCgi
    {
        public const string Path = "record/list.cgi";

        private const string TimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var diskId = request.QueryValue("diskid");
            if (diskId != null && device.FindDisk(diskId) == null)
            {
                return HttpResponse.BadRequest("No disk " + diskId);
            }

            DateTime? start, stop;
            int? source, max;
            if (!TryTime(request.QueryValue("starttime"), out start) || !TryTime(request.QueryValue("stoptime"), out stop)
                || !TryNumber(request.QueryValue("source"), out source) || !TryNumber(request.QueryValue("maxnumberofresults"), out max))
            {
                return HttpResponse.BadRequest("# Error: unreadable request");
            }

            var recordingId = request.QueryValue("recordingid");
            var now = device.UtcTime;
            var found = device.AvailableRecordings()
                .Where(r => diskId == null || r.DiskId == diskId)
                .Where(r => recordingId == null || r.Id == recordingId)
                .Where(r => source == null || r.Source == source)
                .Where(r => stop == null || r.StartTime < stop)
                .Where(r => start == null || (r.StopTime ?? now) > start);
            found = request.QueryValue("sortorder") == "descending" ? found.OrderByDescending(r => r.StartTime) : found.OrderBy(r => r.StartTime);
            if (max.HasValue)
            {
                found = found.Take(max.Value);
            }

            var xml = new XElement("Recordings", found.Select(r => new XElement("Recording",
                new XAttribute("RecordingId", r.Id),
                new XAttribute("DiskId", r.DiskId),
                new XAttribute("Source", r.Source),
                new XAttribute("StartTime", r.StartTime.ToString(TimeFormat, CultureInfo.InvariantCulture)),
                new XAttribute("StartTimeLocal", new DateTimeOffset(r.StartTime, TimeSpan.Zero).ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture)),
                r.StopTime.HasValue ? new XAttribute("StopTime", r.StopTime.Value.ToString(TimeFormat, CultureInfo.InvariantCulture)) : null,
                new XAttribute("EventId", r.EventId ?? string.Empty),
                new XAttribute("RecordingStatus", r.StopTime.HasValue ? "completed" : "recording"),
                new XAttribute("Locked", r.Locked ? "yes" : "no"),
                new XElement("Video",
                    new XAttribute("Width", r.Width),
                    new XAttribute("Height", r.Height),
                    new XAttribute("FrameRate", r.FrameRate)))));
            return HttpResponse.Text(xml.ToString(), contentType: "text/xml");
        }

        private static bool TryTime(string value, out DateTime? time)
        {
            time = null;
            if (value == null)
            {
                return true;
            }

            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var parsed))
            {
                return false;
            }

            time = parsed;
            return true;
        }

        private static bool TryNumber(string value, out int? number)
        {
            number = null;
            if (value == null)
            {
                return true;
            }

            if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed))
            {
                return false;
            }

            number = parsed;
            return true;
        }
    }
}
