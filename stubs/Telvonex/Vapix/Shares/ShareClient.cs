// Stand-in for the maker's library Telvonex.Vapix: adds, changes, binds, unbinds, lists and tests a device's network shares through HTTP requests to its shares.cgi (XML answers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.Shares
{
    /// <summary>
    /// shares.cgi?action=list (&lt;Shares&gt;&lt;Share Id NiceName Address Share User Bound DiskId/&gt;), add and modify&amp;id=
    /// (nicename, address, share, user, pwd; &lt;Share Id/&gt;), bind&amp;id=&amp;automount= (&lt;Bound DiskId/&gt;), unbind&amp;id= and
    /// test (nicename, address, share, user, pwd; &lt;Test Result="ok|contacterror|cannotreachdevice|mounterror|readerror|writeerror"/&gt;).
    /// A refused request is answered 400, which becomes a <see cref="VapixException"/>.
    /// </summary>
    public class ShareClient : IShareClient
    {
        private const string Path = VapixHttp.CgiRoot + "shares.cgi";

        public async Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(VapixDevice device, CancellationToken ct)
        {
            var document = await GetAsync(device, ct, VapixHttp.Pair("action", "list")).ConfigureAwait(false);
            return document.Root.Elements("Share").Select(share => new NetworkShare(
                (string)share.Attribute("Id"),
                (string)share.Attribute("NiceName"),
                (string)share.Attribute("Address"),
                (string)share.Attribute("Share"),
                (string)share.Attribute("User"),
                (string)share.Attribute("Bound") == "yes",
                (string)share.Attribute("DiskId"))).ToList();
        }

        public async Task<string> AddNetworkShareAsync(VapixDevice device, string niceName, string address, string share, string userName, string password, CancellationToken ct)
        {
            var query = new[] { VapixHttp.Pair("action", "add") }.Concat(Share(niceName, address, share, userName, password)).ToArray();
            return Id(await GetAsync(device, ct, query).ConfigureAwait(false), device);
        }

        public async Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, string niceName, string address, string share, string userName,
            string password, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(shareId, nameof(shareId));
            var query = new[] { VapixHttp.Pair("action", "modify"), VapixHttp.Pair("id", shareId) }.Concat(Share(niceName, address, share, userName, password)).ToArray();
            return Id(await GetAsync(device, ct, query).ConfigureAwait(false), device);
        }

        public async Task<string> BindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct, bool autoMount = false)
        {
            Parameter.RequiresNotNullOrWhiteSpace(shareId, nameof(shareId));
            var document = await GetAsync(device, ct, VapixHttp.Pair("action", "bind"), VapixHttp.Pair("id", shareId),
                VapixHttp.Pair("automount", autoMount ? "yes" : "no")).ConfigureAwait(false);
            var diskId = (string)document.Root.Attribute("DiskId");
            if (string.IsNullOrEmpty(diskId))
            {
                throw new VapixProtocolException(device + " bound the share " + shareId + " and gave no disk id.");
            }

            return diskId;
        }

        public Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(shareId, nameof(shareId));
            return GetAsync(device, ct, VapixHttp.Pair("action", "unbind"), VapixHttp.Pair("id", shareId));
        }

        public async Task<NetworkShareTestResult> TestNetworkStorageAsync(VapixDevice device, string niceName, string address, string share, string userName,
            string password, CancellationToken ct)
        {
            var query = new[] { VapixHttp.Pair("action", "test") }.Concat(Share(niceName, address, share, userName, password)).ToArray();
            var document = await GetAsync(device, ct, query).ConfigureAwait(false);
            NetworkShareTestResult result;
            return Enum.TryParse((string)document.Root.Attribute("Result"), true, out result) ? result : NetworkShareTestResult.UnknownError;
        }

        private static IEnumerable<KeyValuePair<string, string>> Share(string niceName, string address, string share, string userName, string password)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.RequiresNotNullOrWhiteSpace(share, nameof(share));
            yield return VapixHttp.Pair("nicename", niceName ?? string.Empty);
            yield return VapixHttp.Pair("address", address);
            yield return VapixHttp.Pair("share", share);
            yield return VapixHttp.Pair("user", userName ?? string.Empty);
            yield return VapixHttp.Pair("pwd", password ?? string.Empty);
        }

        private static string Id(XDocument document, VapixDevice device)
        {
            var id = (string)document.Root.Attribute("Id");
            if (string.IsNullOrEmpty(id))
            {
                throw new VapixProtocolException(device + " answered a share request with no share id.");
            }

            return id;
        }

        private static async Task<XDocument> GetAsync(VapixDevice device, CancellationToken ct, params KeyValuePair<string, string>[] query)
        {
            var text = await VapixHttp.GetTextAsync(device, Path, query, ct).ConfigureAwait(false);
            try
            {
                return XDocument.Parse(text);
            }
            catch (XmlException e)
            {
                throw new VapixProtocolException(device + " sent an unreadable share answer: " + e.Message, e);
            }
        }
    }
}
