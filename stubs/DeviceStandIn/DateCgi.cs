// Stand-in for a camera's date CGI (VAPIX date.cgi).
using System;
using System.Globalization;

namespace DeviceStandIn
{
    /// <summary>
    /// date.cgi: action=get answers the camera's UTC time (yyyy-MM-ddTHH:mm:ssZ); action=set with year, month, day, hour,
    /// minute and second (UTC) sets its clock and answers "OK", or an "Error" line when they make no date.
    /// </summary>
    internal static class DateCgi
    {
        public const string Path = "admin/date.cgi";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            switch (request.QueryValue("action"))
            {
                case "get":
                    return HttpResponse.Text(device.UtcTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) + "\r\n");
                case "set":
                    var parts = new[] { "year", "month", "day", "hour", "minute", "second" };
                    var values = new int[parts.Length];
                    for (var i = 0; i < parts.Length; i++)
                    {
                        if (!int.TryParse(request.QueryValue(parts[i]), NumberStyles.None, CultureInfo.InvariantCulture, out values[i]))
                        {
                            return HttpResponse.Text("Error: no " + parts[i] + " given\r\n");
                        }
                    }

                    try
                    {
                        device.SetClock(new DateTime(values[0], values[1], values[2], values[3], values[4], values[5], DateTimeKind.Utc));
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return HttpResponse.Text("Error: not a date\r\n");
                    }

                    return HttpResponse.Text("OK\r\n");
                default:
                    return HttpResponse.BadRequest("# Error: unknown action '" + request.QueryValue("action") + "'");
            }
        }
    }
}
