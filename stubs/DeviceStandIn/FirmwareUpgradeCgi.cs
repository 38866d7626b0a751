// Stand-in for a camera's firmware upgrade CGI (VAPIX firmwareupgrade.cgi).
using System;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// firmwareupgrade.cgi: the body is a firmware file. The stand-in's firmware files begin with a line
    /// "TELVONEX-FIRMWARE &lt;model&gt; &lt;version&gt;"; a file for the camera's model sets its firmware version (the camera
    /// "restarts" with it) and answers "OK"; anything else answers an "Error" line and leaves the camera as it was.
    /// </summary>
    internal static class FirmwareUpgradeCgi
    {
        public const string Path = "admin/firmwareupgrade.cgi";
        public const string Magic = "TELVONEX-FIRMWARE";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request)
        {
            var body = request.Body ?? new byte[0];
            var header = Encoding.ASCII.GetString(body, 0, Math.Min(body.Length, 256)).Split('\n').First().Trim();
            var fields = header.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length != 3 || fields[0] != Magic)
            {
                return HttpResponse.Text("Error: not a firmware file\r\n");
            }

            if (!string.Equals(fields[1], device.Model, StringComparison.OrdinalIgnoreCase))
            {
                return HttpResponse.Text("Error: the firmware is for " + fields[1] + ", not " + device.Model + "\r\n");
            }

            Version version;
            if (!Version.TryParse(fields[2], out version))
            {
                return HttpResponse.Text("Error: no firmware version\r\n");
            }

            device.SetParameter("Properties.Firmware.Version", fields[2]);
            return HttpResponse.Text("OK\r\n");
        }
    }
}
