// Stand-in for the maker's library Telvonex.Vapix: lists a camera's recordings through its record/list.cgi (XML answer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace Telvonex.Vapix.Recordings
{
    /// <summary>
    /// record/list.cgi?diskid=&amp;maxnumberofresults=&amp;sortorder=ascending|descending[&amp;starttime=&amp;stoptime=&amp;recordingid=][&amp;source=]
    /// answers &lt;Recordings&gt;&lt;Recording RecordingId DiskId StartTime StopTime StartTimeLocal EventId RecordingStatus Locked&gt;
    /// &lt;Video Width Height FrameRate/&gt;&lt;/Recording&gt;&lt;/Recordings&gt; (times in ISO 8601, UTC; no StopTime while recording;
    /// RecordingStatus completed, recording, partialfault or fault; Locked yes or no).
    /// </summary>
    public class RecordingClient : IRecordingClient
    {
        private const string Path = VapixHttp.CgiRoot + "record/list.cgi";

        public async Task<IEnumerable<VapixRecording>> ListRecordingsAsync(VapixVideoSource videoSource, bool isMultiplePortDevice, SearchOptions options, CancellationToken ct)
        {
            var query = new List<KeyValuePair<string, string>>
            {
                VapixHttp.Pair("sortorder", options.SortAscending ? "ascending" : "descending")
            };
            if (options.DiskId != null)
            {
                query.Add(VapixHttp.Pair("diskid", options.DiskId));
            }

            if (options.MaxNumberOfResults != null)
            {
                query.Add(VapixHttp.Pair("maxnumberofresults", options.MaxNumberOfResults.Value.ToString(CultureInfo.InvariantCulture)));
            }

            if (options.StartTime != null)
            {
                query.Add(VapixHttp.Pair("starttime", options.StartTime.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)));
            }

            if (options.StopTime != null)
            {
                query.Add(VapixHttp.Pair("stoptime", options.StopTime.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)));
            }

            if (options.RecordingId != null)
            {
                query.Add(VapixHttp.Pair("recordingid", options.RecordingId));
            }

            if (isMultiplePortDevice)
            {
                query.Add(VapixHttp.Pair("source", videoSource.VideoSourceIndex.ToString(CultureInfo.InvariantCulture)));
            }

            var text = await VapixHttp.GetTextAsync(videoSource, Path, query, ct).ConfigureAwait(false);
            XDocument document;
            try
            {
                document = XDocument.Parse(text);
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException(videoSource + " sent an unreadable recording list: " + e.Message, e);
            }

            return document.Root.Elements("Recording").Select(recording => new VapixRecording(
                (string)recording.Attribute("RecordingId"),
                (string)recording.Attribute("DiskId"),
                Time((string)recording.Attribute("StartTime")),
                Time((string)recording.Attribute("StopTime")),
                LocalTime((string)recording.Attribute("StartTimeLocal")),
                (string)recording.Attribute("EventId"),
                Status((string)recording.Attribute("RecordingStatus")),
                string.Equals((string)recording.Attribute("Locked"), "yes", StringComparison.OrdinalIgnoreCase),
                Number((string)recording.Element("Video")?.Attribute("Width")),
                Number((string)recording.Element("Video")?.Attribute("Height")),
                Number((string)recording.Element("Video")?.Attribute("FrameRate")))).ToList();
        }

        private static DateTimeOffset? LocalTime(string value)
        {
            DateTimeOffset result;
            return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : null;
        }

        private static RecordingStatus Status(string value)
        {
            switch (value)
            {
                case "completed":
                    return RecordingStatus.Ok;
                case "recording":
                    return RecordingStatus.Recording;
                case "partialfault":
                    return RecordingStatus.PartialFault;
                case "fault":
                    return RecordingStatus.Fault;
                default:
                    return RecordingStatus.Unknown;
            }
        }

        private static int Number(string value)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        private static DateTime? Time(string value)
        {
            DateTime result;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result) ? result : null;
        }
    }
}
