// Stand-in for an IP camera's server report CGI (VAPIX serverreport.cgi): the report that the camera writes of its own state for support.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// serverreport.cgi (administrators only): a text report of the camera as it is now: its identity (product, serial
    /// number, firmware), its parameters (lines root.Name=value), its user accounts (name, group, PTZ right; no passwords)
    /// and its applications (name, version, running or stopped).
    /// </summary>
    internal static class ServerReportCgi
    {
        public const string Path = "serverreport.cgi";

        public static HttpResponse Handle(StandInDevice device)
        {
            var text = new StringBuilder();
            text.Append("----- Server report -----\r\n");
            text.Append("Product: ").Append(device.Manufacturer).Append(' ').Append(device.Model).Append("\r\n");
            text.Append("Serial number: ").Append(device.SerialNumber).Append("\r\n");
            text.Append("Firmware version: ").Append(device.Firmware).Append("\r\n");
            text.Append("Date: ").Append(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss 'UTC'", CultureInfo.InvariantCulture)).Append("\r\n");

            text.Append("\r\n----- Parameters -----\r\n");
            foreach (var parameter in device.ListParameters(new string[0], new string[0].ToList()))
            {
                text.Append("root.").Append(parameter.Key).Append('=').Append(parameter.Value).Append("\r\n");
            }

            text.Append("\r\n----- Users -----\r\n");
            foreach (var user in device.Users)
            {
                text.Append(user.Name).Append(": ").Append(user.Group).Append(user.HasPtz ? ", ptz" : string.Empty).Append("\r\n");
            }

            text.Append("\r\n----- Applications -----\r\n");
            foreach (var application in device.Applications)
            {
                text.Append(application.Name).Append(' ').Append(application.Version)
                    .Append(application.IsRunning ? " Running" : " Stopped").Append("\r\n");
            }

            return HttpResponse.Text(text.ToString());
        }
    }
}
