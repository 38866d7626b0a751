// Stand-in for the maker's library Telvonex.Vapix: reads and sets a device's clock through an HTTP request to its date.cgi.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.DateAndTime
{
    public class DateClient : IDateClient
    {
        private const string Path = VapixHttp.CgiRoot + "admin/date.cgi";

        /// <summary>
        /// date.cgi?action=set&amp;year=&amp;month=&amp;day=&amp;hour=&amp;minute=&amp;second= (UTC) answers "OK", or an
        /// "Error" line when the device refuses the date.
        /// </summary>
        public async Task SetDateAndTimeAsync(VapixDevice device, DateTime utcTime)
        {
            var time = utcTime.Kind == DateTimeKind.Local ? utcTime.ToUniversalTime() : utcTime;
            var query = new[]
            {
                VapixHttp.Pair("action", "set"),
                VapixHttp.Pair("year", time.Year.ToString(CultureInfo.InvariantCulture)),
                VapixHttp.Pair("month", time.Month.ToString(CultureInfo.InvariantCulture)),
                VapixHttp.Pair("day", time.Day.ToString(CultureInfo.InvariantCulture)),
                VapixHttp.Pair("hour", time.Hour.ToString(CultureInfo.InvariantCulture)),
                VapixHttp.Pair("minute", time.Minute.ToString(CultureInfo.InvariantCulture)),
                VapixHttp.Pair("second", time.Second.ToString(CultureInfo.InvariantCulture))
            };
            var answer = (await VapixHttp.GetTextAsync(device, Path, query, CancellationToken.None).ConfigureAwait(false)).Trim();
            if (!answer.StartsWith("OK", StringComparison.OrdinalIgnoreCase))
            {
                throw new VapixException("The device " + device + " did not set its date: " + answer);
            }
        }

        /// <summary>
        /// date.cgi?action=get answers the device's clock in UTC (yyyy-MM-ddTHH:mm:ssZ).
        /// </summary>
        public async Task<DateTime> GetDateAndTimeAsync(VapixDevice device, CancellationToken ct)
        {
            var answer = (await VapixHttp.GetTextAsync(device, Path, new[] { VapixHttp.Pair("action", "get") }, ct).ConfigureAwait(false)).Trim();
            DateTime time;
            if (!DateTime.TryParse(answer, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
            {
                throw new VapixProtocolException("The device " + device + " sent an unreadable date: " + answer);
            }

            return time;
        }
    }
}
