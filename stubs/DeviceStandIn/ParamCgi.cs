// Stand-in for a camera's parameter CGI (VAPIX param.cgi).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// param.cgi: action=list (lines root.Name=value, "# Error:" lines for groups that match nothing), listdefinitions
    /// (XML), update (Name=value pairs; "OK"), add (group, template, Group.X.Name=value pairs; "X3 OK") and remove
    /// (groups; "OK"). The read-only groups (Properties, Brand) are refused with an "# Error" line.
    /// </summary>
    internal static class ParamCgi
    {
        /// <summary>
        /// listformat is dropped from the parameter values here but never read afterwards, so
        /// listdefinitions answers with the same XML even for listformat=xmlschema, which the
        /// camera honors.
        /// </summary>
        private static readonly string[] RequestFields = { "action", "group", "template", "listformat" };

        /// <summary>Reading asks for the path's group; changing parameters asks for an admin.</summary>
        public static string RightsFor(string action, string pathGroup)
        {
            return action == "list" || action == "listdefinitions" ? pathGroup : "admin";
        }

        public static HttpResponse Handle(StandInDevice device, HttpRequest request, string action)
        {
            var groups = (request.QueryValue("group") ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var values = request.Query.Where(pair => !RequestFields.Contains(pair.Key, StringComparer.OrdinalIgnoreCase)).ToList();
            switch (action)
            {
                case "list":
                    return List(device, groups);
                case "listdefinitions":
                    return ListDefinitions(device, groups);
                case "update":
                    return Answer(device.UpdateParameters(values));
                case "add":
                    string error;
                    var added = device.AddGroup(request.QueryValue("group"), request.QueryValue("template"), values, out error);
                    return added != null ? HttpResponse.Text(added + " OK\r\n") : Answer(new[] { error });
                case "remove":
                    return Answer(device.RemoveGroups(groups).Select(group => "Error -1 removing group '" + group + "'."));
                default:
                    return HttpResponse.BadRequest("# Error: unknown action '" + action + "'");
            }
        }

        private static HttpResponse List(StandInDevice device, IList<string> groups)
        {
            var missing = new List<string>();
            var text = new StringBuilder();
            foreach (var parameter in device.ListParameters(groups, missing))
            {
                text.Append("root.").Append(parameter.Key).Append('=').Append(parameter.Value).Append("\r\n");
            }

            foreach (var group in missing)
            {
                text.Append("# Error: Error -1 getting param in group '").Append(group).Append("'\r\n");
            }

            return HttpResponse.Text(text.ToString());
        }

        private static HttpResponse ListDefinitions(StandInDevice device, IList<string> groups)
        {
            var root = new XElement("group", new XAttribute("name", "root"));
            foreach (var parameter in device.ListParameters(groups, new List<string>()))
            {
                var parts = parameter.Key.Split('.');
                var node = root;
                foreach (var part in parts.Take(parts.Length - 1))
                {
                    var child = node.Elements("group").FirstOrDefault(group => (string)group.Attribute("name") == part);
                    if (child == null)
                    {
                        child = new XElement("group", new XAttribute("name", part));
                        node.Add(child);
                    }

                    node = child;
                }

                // Each parameter element carries only its name and current value, without the type
                // definition that the camera's listdefinitions gives each parameter.
                node.Add(new XElement("parameter", new XAttribute("name", parts.Last()), new XAttribute("value", parameter.Value)));
            }

            var document = new XElement("parameterDefinitions", new XAttribute("version", "1.0"),
                new XElement("model", device.Model), new XElement("firmwareVersion", device.Firmware), root);
            return new HttpResponse(200, "OK", "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(document.ToString()));
        }

        private static HttpResponse Answer(IEnumerable<string> errors)
        {
            var lines = errors.Select(error => "# Error: " + error + "\r\n").ToList();
            return HttpResponse.Text(lines.Count == 0 ? "OK\r\n" : string.Concat(lines));
        }
    }
}
