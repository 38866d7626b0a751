// Stand-in for the Remote Access ACAP on an IP camera, as the camera keeps it: its parameter RemoteAccess.OneTimeSetup
// (0 while it waits for its one-time setup, 1 once set up), its setup server while it runs and waits, its service server while it
// runs set up, what the setup gave it and the backups it made.
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        private const string OneTimeSetupParameter = "RemoteAccess.OneTimeSetup";

        private AcapSetupServer acapSetupServer;
        private AcapServiceServer acapServiceServer;
        private StandInRemoteAccessSetup remoteAccessSetup;
        private X509Certificate2 acapCertificate;
        private int remoteAccessBackups;

        /// <summary>How many backups the Remote Access ACAP has made on request.</summary>
        public int RemoteAccessBackups
        {
            get
            {
                lock (sync)
                {
                    return remoteAccessBackups;
                }
            }
        }

        /// <summary>The Remote Access ACAP's certificate (with its key), issued to the camera's serial number.</summary>
        internal X509Certificate2 AcapCertificate
        {
            get
            {
                lock (sync)
                {
                    return acapCertificate ?? (acapCertificate = AcapTlsServer.CreateCertificate(SerialNumber));
                }
            }
        }

        /// <summary>What the one-time setup of the Remote Access ACAP gave it (null: not set up through the protocol).</summary>
        public StandInRemoteAccessSetup RemoteAccessSetup
        {
            get
            {
                lock (sync)
                {
                    return remoteAccessSetup;
                }
            }
        }

        /// <summary>A Remote Access ACAP listed in devices.json was set up before: it does not wait for its setup.</summary>
        private void InitializeRemoteAccess()
        {
            if (applications.Any(a => a.Name == RemoteAccessReport.ApplicationName))
            {
                parameters[OneTimeSetupParameter] = "1";
            }
        }

        /// <summary>
        /// After an application was installed, started, stopped or removed: a newly installed Remote Access ACAP adds its
        /// parameter (waiting for its setup), a removed one takes its parameters away; its setup server listens while it runs
        /// and waits. Called with the device's lock held.
        /// </summary>
        private void RemoteAccessApplicationChanged()
        {
            var acap = applications.FirstOrDefault(a => a.Name == RemoteAccessReport.ApplicationName);
            if (acap == null)
            {
                foreach (var name in parameters.Keys.Where(IsRemoteAccessParameter).ToList())
                {
                    parameters.Remove(name);
                }

                remoteAccessSetup = null;
            }
            else if (!parameters.ContainsKey(OneTimeSetupParameter))
            {
                parameters[OneTimeSetupParameter] = "0";
            }

            var waits = acap != null && acap.IsRunning && parameters[OneTimeSetupParameter] == "0";
            if (waits && acapSetupServer == null)
            {
                acapSetupServer = AcapSetupServer.TryStart(this);
            }
            else if (!waits && acapSetupServer != null)
            {
                acapSetupServer.Dispose();
                acapSetupServer = null;
            }

            var serves = acap != null && acap.IsRunning && parameters[OneTimeSetupParameter] == "1";
            if (serves && acapServiceServer == null)
            {
                acapServiceServer = AcapServiceServer.TryStart(this);
            }
            else if (!serves && acapServiceServer != null)
            {
                acapServiceServer.Dispose();
                acapServiceServer = null;
            }
        }

        /// <summary>The ACAP made a backup of its configuration.</summary>
        internal void RecordRemoteAccessBackup()
        {
            lock (sync)
            {
                remoteAccessBackups++;
                StandInNetwork.Trace(SerialNumber + ": Remote Access ACAP backup made");
            }
        }

        /// <summary>The setup protocol is done: the ACAP keeps what it was given and no longer waits.</summary>
        internal void CompleteRemoteAccessSetup(AcapSetupSession session)
        {
            lock (sync)
            {
                remoteAccessSetup = new StandInRemoteAccessSetup(session.Salt, session.Addresses, session.Password, session.PasswordSalt,
                    session.Token, session.Secret, session.ApplicationCertificate);
                parameters[OneTimeSetupParameter] = "1";
                RemoteAccessApplicationChanged();
                StandInNetwork.Trace(SerialNumber + ": Remote Access ACAP set up");
            }
        }

        /// <summary>Stops the ACAP's setup server (the network is disposed).</summary>
        internal void StopRemoteAccess()
        {
            lock (sync)
            {
                acapSetupServer?.Dispose();
                acapSetupServer = null;
                acapServiceServer?.Dispose();
                acapServiceServer = null;
            }
        }

        private static bool IsRemoteAccessParameter(string name)
        {
            return name.StartsWith("RemoteAccess.", System.StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>What the Remote Access ACAP of a stand-in camera was given at its one-time setup.</summary>
    public sealed class StandInRemoteAccessSetup
    {
        internal StandInRemoteAccessSetup(string salt, string[] addresses, string password, string passwordSalt, string token, string secret,
            string applicationCertificate)
        {
            Salt = salt;
            Addresses = addresses ?? new string[0];
            Password = password;
            PasswordSalt = passwordSalt;
            Token = token;
            Secret = secret;
            ApplicationCertificate = applicationCertificate;
        }

        /// <summary>The web services' salt.</summary>
        public string Salt { get; }

        /// <summary>The web-service host addresses.</summary>
        public string[] Addresses { get; }

        /// <summary>The password of the camera's user with the remote access service, and its salt.</summary>
        public string Password { get; }

        public string PasswordSalt { get; }

        /// <summary>The OAuth credentials the camera signs in with.</summary>
        public string Token { get; }

        public string Secret { get; }

        /// <summary>The thumbprint of the application certificate the program showed.</summary>
        public string ApplicationCertificate { get; }
    }
}
