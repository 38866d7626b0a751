// Stand-in for an IP camera's application configuration CGI (VAPIX applications/config.cgi): the settings that an installed application keeps.
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// applications/config.cgi?action=get&amp;name=NAME (viewers and up): the installed application's configuration document,
    /// empty (&lt;configuration/&gt;) until one is set; action=set&amp;name=NAME (administrators): a posted XML document becomes
    /// the application's configuration. Answers "OK", or "Error: N": 1 the document cannot be read, 3 the user is not an
    /// administrator, 4 no such application. The configurations are kept in memory per camera.
    /// </summary>
    internal static class ApplicationConfigCgi
    {
        public const string Path = ApplicationsCgi.Path + "config.cgi";

        private static readonly ConditionalWeakTable<StandInDevice, ConcurrentDictionary<string, string>> Configurations =
            new ConditionalWeakTable<StandInDevice, ConcurrentDictionary<string, string>>();

        /// <summary>An installed package's own configuration (its DEFAULTCONFIGURATION), the one the application starts with.</summary>
        public static void Install(StandInDevice device, string name, string configuration)
        {
            Configurations.GetOrCreateValue(device)[name] = XDocument.Parse(configuration).ToString();
        }

        public static HttpResponse Handle(StandInDevice device, HttpRequest request, StandInUser user)
        {
            var name = request.QueryValue("name");
            if (!device.Applications.Any(application => application.Name == name))
            {
                return HttpResponse.Text("Error: 4\r\n");
            }

            var configurations = Configurations.GetOrCreateValue(device);
            switch (request.QueryValue("action"))
            {
                case "get":
                    string configuration;
                    return HttpResponse.Text(configurations.TryGetValue(name, out configuration) ? configuration : "<configuration/>", contentType: "text/xml");
                case "set":
                    if (!user.HasRightsOf("admin"))
                    {
                        return HttpResponse.Text("Error: 3\r\n");
                    }

                    try
                    {
                        configurations[name] = XDocument.Parse(Encoding.UTF8.GetString(request.Body ?? new byte[0])).ToString();
                    }
                    catch (XmlException)
                    {
                        return HttpResponse.Text("Error: 1\r\n");
                    }

                    return HttpResponse.Text("OK\r\n");
                default:
                    return HttpResponse.BadRequest("# Error: unknown action '" + request.QueryValue("action") + "'");
            }
        }
    }
}
