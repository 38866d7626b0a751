// Stand-in for the maker's library Telvonex.Vapix: reads, sets, adds and removes a device's parameters through HTTP requests to its param.cgi.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix.Param.ParameterDefinitions;

namespace Telvonex.Vapix.Param
{
    public class ParamClient : IParamClient
    {
        private const string ErrorPrefix = "# Error";
        private const string RootPrefix = "root.";

        public Task<NameValueCollection> GetAllParametersAsync(VapixDevice device, UserGroup userGroup, CancellationToken ct)
        {
            return ListAsync(device, userGroup, new string[0], ct);
        }

        public Task<NameValueCollection> GetParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            return ListAsync(device, userGroup, parameters, ct);
        }

        public async Task SetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct)
        {
            var errors = await UpdateAsync(device, userGroup, parameters, ct).ConfigureAwait(false);
            if (errors.Count > 0)
            {
                throw new VapixException(device + " did not set all parameters: " + string.Join(" ", errors));
            }
        }

        public async Task TrySetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct)
        {
            foreach (var error in await UpdateAsync(device, userGroup, parameters, ct).ConfigureAwait(false))
            {
                Log.Warn("{0}: {1}", device, error);
            }
        }

        public async Task<string> AddParametersAsync(VapixDevice device, UserGroup userGroup, string parentGroup, string parameterTemplate,
            NameValueCollection parameters, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(parentGroup, nameof(parentGroup));
            Parameter.RequiresNotNullOrWhiteSpace(parameterTemplate, nameof(parameterTemplate));
            var query = new List<KeyValuePair<string, string>>
            {
                VapixHttp.Pair("action", "add"),
                VapixHttp.Pair("group", parentGroup),
                VapixHttp.Pair("template", parameterTemplate)
            };
            query.AddRange(Pairs(parameters));

            var lines = (await VapixHttp.GetAsync(device, Path(userGroup), query, ct).ConfigureAwait(false)).Lines;
            var answer = lines.FirstOrDefault() ?? string.Empty;
            if (answer.StartsWith(ErrorPrefix, StringComparison.Ordinal))
            {
                throw new VapixException(device + " did not add to " + parentGroup + ": " + answer);
            }

            var parts = answer.Split(' ');
            if (parts.Length != 2 || parts[1] != "OK")
            {
                throw new VapixProtocolException("Unexpected answer of " + device + " to adding to " + parentGroup + ": " + answer);
            }

            return parts[0];
        }

        public async Task RemoveParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            var query = new[] { VapixHttp.Pair("action", "remove"), VapixHttp.Pair("group", string.Join(",", parameters)) };
            var errors = Errors(await VapixHttp.GetAsync(device, Path(userGroup), query, ct).ConfigureAwait(false), device);
            if (errors.Count > 0)
            {
                throw new VapixException(device + " did not remove " + string.Join(",", parameters) + ": " + string.Join(" ", errors));
            }
        }

        public async Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, UserGroup userGroup, string filter, CancellationToken ct)
        {
            var query = new List<KeyValuePair<string, string>> { VapixHttp.Pair("action", "listdefinitions"), VapixHttp.Pair("listformat", "xmlschema") };
            if (!string.IsNullOrEmpty(filter))
            {
                query.Add(VapixHttp.Pair("group", filter));
            }

            var text = await VapixHttp.GetTextAsync(device, Path(userGroup), query, ct).ConfigureAwait(false);
            try
            {
                var root = XDocument.Parse(text).Root.Elements().FirstOrDefault(element => element.Name.LocalName == "group");
                if (root == null)
                {
                    throw new VapixProtocolException("The parameter definitions of " + device + " hold no group.");
                }

                return ReadGroup(root);
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException("The parameter definitions of " + device + " are no XML: " + e.Message, e);
            }
        }

        /// <summary>param.cgi?action=list: lines "root.Name=value"; "# Error" lines name the groups that the device lacks.</summary>
        internal static async Task<NameValueCollection> ListAsync(VapixDevice device, UserGroup userGroup, IList<string> groups, CancellationToken ct)
        {
            var query = new List<KeyValuePair<string, string>> { VapixHttp.Pair("action", "list") };
            if (groups.Count > 0)
            {
                query.Add(VapixHttp.Pair("group", string.Join(",", groups)));
            }

            var parameters = new NameValueCollection();
            foreach (var line in (await VapixHttp.GetAsync(device, Path(userGroup), query, ct).ConfigureAwait(false)).Lines)
            {
                if (line.StartsWith("#", StringComparison.Ordinal))
                {
                    Log.Debug("{0}: {1}", device, line);
                    continue;
                }

                var equals = line.IndexOf('=');
                if (equals <= 0)
                {
                    throw new VapixProtocolException("Unexpected line in the parameters of " + device + ": " + line);
                }

                var name = line.Substring(0, equals);
                parameters.Add(name.StartsWith(RootPrefix, StringComparison.Ordinal) ? name.Substring(RootPrefix.Length) : name, line.Substring(equals + 1));
            }

            return parameters;
        }

        /// <summary>param.cgi?action=update&amp;Name=value...: "OK", or an "# Error" line per parameter not set.</summary>
        private static async Task<IList<string>> UpdateAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            var query = new List<KeyValuePair<string, string>> { VapixHttp.Pair("action", "update") };
            query.AddRange(Pairs(parameters));
            return Errors(await VapixHttp.GetAsync(device, Path(userGroup), query, ct).ConfigureAwait(false), device);
        }

        private static IList<string> Errors(VapixResponse response, VapixDevice device)
        {
            var lines = response.Lines;
            if (lines.Count == 1 && lines[0] == "OK")
            {
                return new string[0];
            }

            if (lines.Count == 0 || lines.Any(line => !line.StartsWith(ErrorPrefix, StringComparison.Ordinal)))
            {
                throw new VapixProtocolException("Unexpected answer of " + device + ": " + response.Text);
            }

            return lines;
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(NameValueCollection parameters)
        {
            return parameters == null
                ? Enumerable.Empty<KeyValuePair<string, string>>()
                : parameters.AllKeys.Select(name => VapixHttp.Pair(name, parameters[name]));
        }

        private static ParameterTree ReadGroup(XElement group)
        {
            var parameters = new NameValueCollection();
            foreach (var parameter in group.Elements().Where(element => element.Name.LocalName == "parameter"))
            {
                parameters.Add((string)parameter.Attribute("name"), (string)parameter.Attribute("value"));
            }

            var groups = group.Elements().Where(element => element.Name.LocalName == "group").Select(ReadGroup).ToList();
            return new ParameterTree((string)group.Attribute("name"), groups, parameters);
        }

        private static string Path(UserGroup userGroup)
        {
            return VapixHttp.CgiRoot + (userGroup == UserGroup.ViewerGroup ? "view/param.cgi" : "param.cgi");
        }
    }
}
