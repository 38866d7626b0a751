// Stand-in for the maker's web services (OAuth sign-in, sites, user accounts): they are not rebuilt; their state is kept in
// a folder on this machine, named by a web-service host address of the form file:///folder/ (the program's setting), and the
// Telvonex.Web clients read and write that folder where the library would make its requests.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Telvonex.Web.WebService;

namespace Telvonex.Web
{
    /// <summary>
    /// The folder that plays the maker's web services: Accounts/ (one file per account: e-mail, password, name), OAuth/
    /// (temporary and token credentials handed out), Sites/ (each account's sites and their cameras) and Data/ (each account's
    /// remote storage); Firmware/ holds the firmware files the firmware service offers (Firmware/&lt;model&gt;/&lt;version&gt;.bin).
    /// </summary>
    public class WebServicesFolder
    {
        private static readonly object FileLock = new object();

        public WebServicesFolder(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// The folder of the first host that names one; no such host: the web services cannot be reached.
        /// </summary>
        public static WebServicesFolder FromHosts(ITelvonexWebServiceHostsService hostsService)
        {
            var hosts = hostsService.GetTelvonexWebServiceHosts().Select(h => h.Host).ToList();
            var folder = hosts.FirstOrDefault(h => h != null && h.IsFile);
            if (folder == null)
            {
                throw new TelvonexWebException("Could not contact the web services at " + string.Join(", ", hosts));
            }

            return new WebServicesFolder(folder.LocalPath);
        }

        /// <summary>
        /// The folder an end point of the web services stands in; not a folder: the service cannot be reached.
        /// </summary>
        public static WebServicesFolder FromEndpoint(Uri endpoint)
        {
            if (endpoint == null || !endpoint.IsFile)
            {
                throw new TelvonexWebException("Could not contact " + endpoint);
            }

            var directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(endpoint.LocalPath));
            return new WebServicesFolder(directory);
        }

        /// <summary>
        /// Opens an account with the web services (what the maker's sign-up page does).
        /// </summary>
        public void AddAccount(string email, string password, string firstName, string lastName)
        {
            Write(System.IO.Path.Combine("Accounts", FileName(email)),
                new StoredAccount { Email = email, Password = password, FirstName = firstName, LastName = lastName });
        }

        internal StoredAccount FindAccount(string email)
        {
            return email == null ? null : Read<StoredAccount>(System.IO.Path.Combine("Accounts", FileName(email)));
        }

        internal T Read<T>(string relativePath) where T : class
        {
            var file = System.IO.Path.Combine(Path, relativePath);
            lock (FileLock)
            {
                return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : null;
            }
        }

        internal void Write<T>(string relativePath, T value)
        {
            var file = System.IO.Path.Combine(Path, relativePath);
            lock (FileLock)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonSerializer.Serialize(value));
            }
        }

        internal void WriteText(string relativePath, string text)
        {
            var file = System.IO.Path.Combine(Path, relativePath);
            lock (FileLock)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                File.WriteAllText(file, text);
            }
        }

        internal void Delete(string relativePath)
        {
            lock (FileLock)
            {
                File.Delete(System.IO.Path.Combine(Path, relativePath));
            }
        }

        internal string[] List(string relativeFolder)
        {
            var folder = System.IO.Path.Combine(Path, relativeFolder);
            lock (FileLock)
            {
                return Directory.Exists(folder)
                    ? Directory.GetFiles(folder).Select(f => System.IO.Path.Combine(relativeFolder, System.IO.Path.GetFileName(f))).ToArray()
                    : new string[0];
            }
        }

        /// <summary>
        /// The account that token credentials were handed out to; unknown or wrong secret: refused.
        /// </summary>
        internal StoredAccount Authenticate(OAuth.TokenCredentials credentials)
        {
            var token = credentials == null ? null : Read<StoredToken>(System.IO.Path.Combine("OAuth", "Tokens", FileName(credentials.Token)));
            if (token == null || token.Secret != credentials.Secret ||
                credentials.ClientCredentials == null || token.ClientKey != credentials.ClientCredentials.Key)
            {
                throw new InvalidCredentialsWebException("The token credentials are not valid.");
            }

            var account = FindAccount(token.Account);
            if (account == null)
            {
                throw new InvalidCredentialsWebException("The account of the token credentials is closed.");
            }

            return account;
        }

        internal static string FileName(string name)
        {
            var invalid = System.IO.Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray()) + ".json";
        }

        internal class StoredAccount
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
        }

        internal class StoredToken
        {
            public string Token { get; set; }
            public string Secret { get; set; }
            public string ClientKey { get; set; }
            public string Callback { get; set; }
            public string Account { get; set; }
        }
    }
}
