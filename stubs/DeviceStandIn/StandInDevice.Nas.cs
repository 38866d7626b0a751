// Stand-in for a NAS's own accounts as its web interface keeps them (each user's quota on the shares it may write to), and for
// which web interface the NAS answers on: a QNAP's (NasWebApi) or a Buffalo's (BuffaloWebApi), after its manufacturer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        private readonly Dictionary<string, int> nasQuotasMB = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A NAS user's quota in MB, as its web interface set it (see NasWebApi, BuffaloWebApi); null when it has none.</summary>
        public int? NasQuotaMB(string userName)
        {
            lock (sync)
            {
                int quotaMB;
                return nasQuotasMB.TryGetValue(userName, out quotaMB) ? quotaMB : null;
            }
        }

        /// <summary>
        /// Starts the NAS's web interface on its address: a Buffalo's (manufacturer "Buffalo") on port 80, otherwise a QNAP's on
        /// port 8080. Null (logged) when the port is taken there.
        /// </summary>
        internal HttpServer TryStartNasWebApi()
        {
            var buffalo = string.Equals(Manufacturer, BuffaloWebApi.Manufacturer, StringComparison.OrdinalIgnoreCase);
            var port = buffalo ? BuffaloWebApi.Port : NasWebApi.Port;
            try
            {
                return buffalo
                    ? new HttpServer(IPAddress, request => BuffaloWebApi.Handle(this, request), port)
                    : new HttpServer(IPAddress, request => NasWebApi.Handle(this, request), port);
            }
            catch (SocketException e)
            {
                StandInNetwork.Trace("The NAS " + SerialNumber + " has no web interface: port " + port + " of " + Address + " is taken (" + e.Message + ").");
                return null;
            }
        }

        /// <summary>
        /// Makes a NAS user (group viewer) that may write to the shares named, with its quota, or gives the one of that name the
        /// new password (unless null), quota and shares. Returns an error when a share is not the NAS's.
        /// </summary>
        internal string SetNasUser(string name, string password, string description, int quotaMB, IEnumerable<string> shares)
        {
            var unknown = shares.FirstOrDefault(share => !Shares.Contains(share, StringComparer.OrdinalIgnoreCase));
            if (unknown != null)
            {
                return "no share '" + unknown + "'.";
            }

            lock (sync)
            {
                if (FindUser(name) == null)
                {
                    AddUser(new StandInUser(name, password, "viewer", false, description));
                }
                else if (password != null)
                {
                    UpdateUser(name, user => new StandInUser(user.Name, password, user.Group, user.HasPtz, user.Comment));
                }

                nasQuotasMB[name] = quotaMB;
                return null;
            }
        }

        /// <summary>Removes a NAS user and its quota.</summary>
        internal void RemoveNasUser(string name)
        {
            lock (sync)
            {
                RemoveUser(name);
                nasQuotasMB.Remove(name);
            }
        }
    }
}
