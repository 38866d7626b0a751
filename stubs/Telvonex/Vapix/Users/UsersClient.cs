// Stand-in for the maker's library Telvonex.Vapix: lists a device's user accounts through its pwdgrp.cgi.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Users
{
    public class UsersClient : IUsersClient
    {
        /// <summary>
        /// pwdgrp.cgi?action=get answers lines group="name,name" for admin, operator, viewer, ptz and digusers; a
        /// user's group is the highest that names it.
        /// </summary>
        public async Task<IList<User>> ListAllUsersAsync(VapixDevice device)
        {
            var query = new[] { VapixHttp.Pair("action", "get") };
            var groups = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in (await VapixHttp.GetAsync(device, VapixHttp.CgiRoot + "pwdgrp.cgi", query, CancellationToken.None).ConfigureAwait(false)).Lines)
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
    }
}
