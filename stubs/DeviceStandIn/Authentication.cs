// Stand-in for a network device's HTTP authentication: Basic and Digest against the device's users.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace DeviceStandIn
{
    /// <summary>
    /// HTTP Basic and Digest (MD5, qop=auth) authentication against a device's users, in the device's realm
    /// "Telvonex_SERIAL"; a request without valid credentials is challenged with 401 for both schemes.
    /// </summary>
    internal static class Authentication
    {
        private static readonly Regex DigestField = new Regex("(\\w+)=(?:\"([^\"]*)\"|([^,\\s]*))");

        public static string Realm(StandInDevice device)
        {
            return "Telvonex_" + device.SerialNumber;
        }

        /// <summary>The user whose credentials the request carries, or null.</summary>
        public static StandInUser Authenticate(HttpRequest request, StandInDevice device)
        {
            var authorization = request.Header("Authorization");
            if (authorization == null)
            {
                return null;
            }

            if (authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string decoded;
                try
                {
                    decoded = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                }
                catch (FormatException)
                {
                    return null;
                }

                var colon = decoded.IndexOf(':');
                var user = colon < 0 ? null : device.FindUser(decoded.Substring(0, colon));
                return user != null && user.Password == decoded.Substring(colon + 1) ? user : null;
            }

            if (authorization.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            {
                var fields = DigestField.Matches(authorization.Substring(7)).ToDictionary(
                    m => m.Groups[1].Value.ToLowerInvariant(),
                    m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
                return CheckDigest(fields, request, device);
            }

            return null;
        }

        public static HttpResponse Challenge(StandInDevice device)
        {
            var nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            if (device.DigestNonces.Count > 10000)
            {
                device.DigestNonces.Clear();
            }

            device.DigestNonces[nonce] = true;
            var response = HttpResponse.Text("401 Unauthorized\r\n", 401, "Unauthorized", "text/html");
            response.Headers.Add(new KeyValuePair<string, string>("WWW-Authenticate",
                "Digest realm=\"" + Realm(device) + "\", nonce=\"" + nonce + "\", algorithm=MD5, qop=\"auth\""));
            response.Headers.Add(new KeyValuePair<string, string>("WWW-Authenticate",
                "Basic realm=\"" + Realm(device) + "\""));
            return response;
        }

        private static StandInUser CheckDigest(IDictionary<string, string> fields, HttpRequest request, StandInDevice device)
        {
            string userName, nonce, uri, answer;
            if (!fields.TryGetValue("username", out userName) || !fields.TryGetValue("nonce", out nonce)
                || !fields.TryGetValue("uri", out uri) || !fields.TryGetValue("response", out answer)
                || !device.DigestNonces.ContainsKey(nonce) || uri != request.Target
                || (fields.TryGetValue("realm", out var realm) && realm != Realm(device))
                || (fields.TryGetValue("algorithm", out var algorithm) && !string.Equals(algorithm, "MD5", StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }

            var user = device.FindUser(userName);
            if (user == null)
            {
                return null;
            }

            var ha1 = Md5(user.Name + ":" + Realm(device) + ":" + user.Password);
            var ha2 = Md5(request.Method + ":" + uri);
            string expected;
            if (fields.TryGetValue("qop", out var qop))
            {
                fields.TryGetValue("nc", out var nc);
                fields.TryGetValue("cnonce", out var cnonce);
                expected = Md5(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":" + qop + ":" + ha2);
            }
            else
            {
                expected = Md5(ha1 + ":" + nonce + ":" + ha2);
            }

            return string.Equals(expected, answer, StringComparison.OrdinalIgnoreCase) ? user : null;
        }

        private static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
