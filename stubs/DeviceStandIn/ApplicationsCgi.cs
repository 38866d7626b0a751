// Stand-in for an IP camera's application CGIs (VAPIX applications/list.cgi, upload.cgi, control.cgi) and the application
// packages (.eap) it installs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// applications/list.cgi: an XML reply listing the camera's applications (&lt;reply result="ok"&gt;&lt;application Name=
    /// NiceName= Version= Status="Running|Stopped"/&gt;...). upload.cgi: a multipart/form-data post whose file is a package,
    /// installed (a package of an installed application replaces it, stopped). control.cgi?action=start|stop|remove&amp;package=NAME.
    /// Each answers "OK" or "Error: N": 1 the package cannot be read, 4 no such application, 5 the package is built for
    /// another architecture than the camera's (Properties.System.Architecture; APPTYPE "all" fits every camera), 6 already running, 7 not running.
    /// A package is read as its package.conf: lines KEY="value" with APPNAME, PACKAGENAME, APPMAJORVERSION, APPMINORVERSION,
    /// APPMICROVERSION and APPTYPE (the architecture), and DEFAULTCONFIGURATION (the configuration document the application
    /// starts with; config.cgi's otherwise); the program's embedded packages are such placeholders.
    /// </summary>
    internal static class ApplicationsCgi
    {
        public const string Path = "applications/";

        public static HttpResponse Handle(StandInDevice device, HttpRequest request, string cgi)
        {
            switch (cgi)
            {
                case "list.cgi":
                    return List(device);
                case "upload.cgi":
                    return Upload(device, request);
                case "control.cgi":
                    return Answer(device.ControlApplication(request.QueryValue("action"), request.QueryValue("package")));
                default:
                    return HttpResponse.NotFound();
            }
        }

        private static HttpResponse List(StandInDevice device)
        {
            var text = new StringBuilder("<reply result=\"ok\">\r\n");
            foreach (var application in device.Applications)
            {
                text.Append("<application Name=\"").Append(SecurityElement.Escape(application.Name))
                    .Append("\" NiceName=\"").Append(SecurityElement.Escape(application.NiceName))
                    .Append("\" Version=\"").Append(SecurityElement.Escape(application.Version))
                    .Append("\" Status=\"").Append(application.IsRunning ? "Running" : "Stopped").Append("\"/>\r\n");
            }

            text.Append("</reply>\r\n");
            return HttpResponse.Text(text.ToString(), contentType: "text/xml");
        }

        private static HttpResponse Upload(StandInDevice device, HttpRequest request)
        {
            var package = FilePart(request);
            var conf = package == null ? null : ReadPackageConf(package);
            string name, major, minor, architecture;
            if (conf == null || !conf.TryGetValue("APPNAME", out name) || !conf.TryGetValue("APPMAJORVERSION", out major) ||
                !conf.TryGetValue("APPMINORVERSION", out minor) || !conf.TryGetValue("APPTYPE", out architecture))
            {
                return Answer("1");
            }

            // A package built for every architecture (APPTYPE="all", such as the motion detection applications) installs on any camera.
            if (string.Equals(architecture, "all", StringComparison.OrdinalIgnoreCase))
            {
                architecture = device.GetParameter("Properties.System.Architecture");
            }

            if (!string.Equals(architecture, device.GetParameter("Properties.System.Architecture"), StringComparison.OrdinalIgnoreCase))
            {
                return Answer("5");
            }

            string micro, niceName;
            conf.TryGetValue("PACKAGENAME", out niceName);
            var version = major + "." + minor + (conf.TryGetValue("APPMICROVERSION", out micro) ? "." + micro : string.Empty);
            device.InstallApplication(new StandInApplication(name, niceName, version, architecture, false));
            string configuration;
            if (conf.TryGetValue("DEFAULTCONFIGURATION", out configuration))
            {
                ApplicationConfigCgi.Install(device, name, configuration);
            }

            return Answer(null);
        }

        /// <summary>The bytes of the first file in a multipart/form-data body, or null.</summary>
        private static byte[] FilePart(HttpRequest request)
        {
            var contentType = request.Header("Content-Type") ?? string.Empty;
            var boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || boundaryAt < 0 || request.Body == null)
            {
                return null;
            }

            var delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(boundaryAt + "boundary=".Length).Trim('"'));
            var body = request.Body;
            var start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                var headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                var next = IndexOf(body, delimiter, start + delimiter.Length);
                if (headEnd < 0 || next < 0)
                {
                    return null;
                }

                var head = Encoding.ASCII.GetString(body, start, headEnd - start);
                if (head.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var contentStart = headEnd + 4;
                    var contentEnd = next - 2; // the CRLF before the delimiter
                    return contentEnd >= contentStart ? body.AsSpan(contentStart, contentEnd - contentStart).ToArray() : null;
                }

                start = next;
            }

            return null;
        }

        private static Dictionary<string, string> ReadPackageConf(byte[] package)
        {
            var conf = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var line in Encoding.UTF8.GetString(package).Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0 && !line.StartsWith("#")))
            {
                var equals = line.IndexOf('=');
                if (equals <= 0)
                {
                    return null;
                }

                conf[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Trim('"');
            }

            return conf;
        }

        private static int IndexOf(byte[] bytes, byte[] pattern, int from)
        {
            for (var i = from; i + pattern.Length <= bytes.Length; i++)
            {
                if (bytes.AsSpan(i, pattern.Length).SequenceEqual(pattern))
                {
                    return i;
                }
            }

            return -1;
        }

        private static HttpResponse Answer(string error)
        {
            return HttpResponse.Text(error == null ? "OK\r\n" : "Error: " + error + "\r\n");
        }
    }
}
