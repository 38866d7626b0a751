// Stand-in for the maker's library Telvonex.Vapix: lists, adds, changes and removes a device's user accounts through HTTP requests to its pwdgrp.cgi.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.Users
{
    public class UsersClient : IUsersClient
    {
        private const string Path = VapixHttp.CgiRoot + "pwdgrp.cgi";
        private const string ErrorPrefix = "# Error";

        /// <summary>
        /// pwdgrp.cgi?action=get answers lines group="name,name" for admin, operator, viewer, ptz and digusers; a
        /// user's group is the highest that names it.
        /// </summary>
        public async Task<IList<User>> ListAllUsersAsync(VapixDevice device)
        {
            var query = new[] { VapixHttp.Pair("action", "get") };
            var groups = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in (await VapixHttp.GetAsync(device, Path, query, CancellationToken.None).ConfigureAwait(false)).Lines)
            {
                var equals = line.IndexOf('=');
                if (equals <= 0)
                {
                    throw new VapixProtocolException("Unexpected line in the users of " + device + ": " + line);
                }

                groups[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Trim('"')
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }

            Func<string, string[]> names = group => groups.TryGetValue(group, out var members) ? members : new string[0];
            return names("viewer").Union(names("operator")).Union(names("admin"))
                .Select(name => new User(
                    name,
                    names("admin").Contains(name) ? UserGroup.Admin : names("operator").Contains(name) ? UserGroup.Operator : UserGroup.Viewer,
                    names("ptz").Contains(name),
                    null))
                .ToList();
        }

        /// <summary>pwdgrp.cgi?action=add&amp;user=&amp;pwd=&amp;grp=users&amp;sgrp=viewer:operator:ptz&amp;comment=</summary>
        public Task AddUserAsync(VapixDevice device, User user)
        {
            Parameter.RequiresNotNull(user, nameof(user));
            return ChangeAsync(device, "add", user.Name, Account(user, true));
        }

        /// <summary>pwdgrp.cgi?action=update&amp;user=&amp;pwd=&amp;grp=users&amp;sgrp=&amp;comment= (a null password or comment keeps the device's).</summary>
        public Task UpdateUserAsync(VapixDevice device, User user)
        {
            Parameter.RequiresNotNull(user, nameof(user));
            return ChangeAsync(device, "update", user.Name, Account(user, false));
        }

        /// <summary>pwdgrp.cgi?action=remove&amp;user=</summary>
        public Task RemoveUserAsync(VapixDevice device, string userName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(userName, nameof(userName));
            return ChangeAsync(device, "remove", userName, new KeyValuePair<string, string>[0]);
        }

        private static IEnumerable<KeyValuePair<string, string>> Account(User user, bool adding)
        {
            if (user.Password != null || adding)
            {
                yield return VapixHttp.Pair("pwd", user.Password);
            }

            yield return VapixHttp.Pair("grp", "users");
            yield return VapixHttp.Pair("sgrp", SecondaryGroups(user));
            if (user.Comment != null)
            {
                yield return VapixHttp.Pair("comment", user.Comment);
            }
        }

        /// <summary>The groups whose rights the account has, lowest first, and "ptz" when it may use PTZ.</summary>
        private static string SecondaryGroups(User user)
        {
            var groups = new List<string> { "viewer" };
            if (user.Group == UserGroup.Operator || user.Group == UserGroup.Admin)
            {
                groups.Add("operator");
            }

            if (user.Group == UserGroup.Admin)
            {
                groups.Add("admin");
            }

            if (user.HasPtzPrivileges)
            {
                groups.Add("ptz");
            }

            return string.Join(":", groups);
        }

        /// <summary>An answer "Created account NAME." (Modified, Removed), or an "# Error" line that becomes a <see cref="VapixException"/>.</summary>
        private static async Task ChangeAsync(VapixDevice device, string action, string userName, IEnumerable<KeyValuePair<string, string>> account)
        {
            var query = new List<KeyValuePair<string, string>> { VapixHttp.Pair("action", action), VapixHttp.Pair("user", userName) };
            query.AddRange(account);
            var answer = ((await VapixHttp.GetAsync(device, Path, query, CancellationToken.None).ConfigureAwait(false)).Lines.FirstOrDefault() ?? string.Empty).Trim();
            if (answer.StartsWith(ErrorPrefix, StringComparison.Ordinal))
            {
                throw new VapixException(device + " did not " + action + " the user '" + userName + "': " + answer);
            }

            if (!answer.EndsWith("account " + userName + ".", StringComparison.Ordinal))
            {
                throw new VapixProtocolException("Unexpected answer of " + device + " to " + action + " the user '" + userName + "': " + answer);
            }
        }
    }
}
