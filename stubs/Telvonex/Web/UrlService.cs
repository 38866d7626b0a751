// Stand-in for the maker's library Telvonex.Web: reads the query of an address into its names and values.
using System;
using System.Collections.Specialized;

namespace Telvonex.Web
{
    public interface IUrlService
    {
        NameValueCollection ParseQueryString(string url);
    }

    public class UrlService : IUrlService
    {
        public NameValueCollection ParseQueryString(string url)
        {
            var values = new NameValueCollection();
            var start = url.IndexOf('?');
            if (start < 0)
            {
                return values;
            }

            var end = url.IndexOf('#', start);
            var query = end < 0 ? url.Substring(start + 1) : url.Substring(start + 1, end - start - 1);
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var name = separator < 0 ? pair : pair.Substring(0, separator);
                var value = separator < 0 ? string.Empty : pair.Substring(separator + 1);
                values.Add(Uri.UnescapeDataString(name.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
            }

            return values;
        }
    }
}
