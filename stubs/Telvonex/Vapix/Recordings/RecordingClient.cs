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
    /// answers &lt;Recordings&gt;&lt;Recording RecordingId DiskId StartTime StopTime/&gt;&lt;/Recordings&gt; (times in ISO 8601, UTC).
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
                Time((string)recording.Attribute("StopTime")))).ToList();
        }

        private static DateTime? Time(string value)
        {
            DateTime result;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result) ? result : (DateTime?)null;
        }
    }
}
