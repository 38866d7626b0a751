// Stand-in for the Remote Access ACAP's own servers on a camera: while the ACAP runs and waits for its one-time setup, it
// answers the program's setup protocol over TLS on the camera's address, port 2902 (the port the program connects to); once
// set up, its service server answers backup requests there on port 2905.
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    /// <summary>
    /// The setup server of a camera's Remote Access ACAP. The program connects to the camera's address on <see cref="Port"/>;
    /// the port is fixed, so a camera that is to be set up stands at a loopback address of its own (devices.json
    /// <c>"address"</c>), and a server that cannot take its port logs that and does not listen. It shows a certificate issued
    /// to the camera's serial number and asks for the application's. A request is an operation (4 bytes, network order), the
    /// length of its text (4 bytes) and the text (UTF-8); the answer is a code (1 received, 2 error), a length and data:
    /// 5 the salt, 3 the web-service addresses (";" between them), 2 the password ("Password=...&amp;Salt=..."), answered with
    /// the ACAP's signature of it (RSA, SHA-256, by its certificate's key), 4 the device credentials ("token&amp;secret", only
    /// after a password): the setup is done, the ACAP's <c>RemoteAccess.OneTimeSetup</c> becomes 1 and the server closes.
    /// </summary>
    internal sealed class AcapSetupServer : AcapTlsServer
    {
        public const int Port = 2902;

        private const int Received = 1;
        private const int Error = 2;
        private const int SetSignature = 2;
        private const int SetAddress = 3;
        private const int SetDeviceCredentials = 4;
        private const int SetSalt = 5;

        private AcapSetupServer(StandInDevice device, TcpListener listener)
            : base(device, listener)
        {
        }

        /// <summary>Starts listening on the camera's address; null (logged) when the port is taken there.</summary>
        public static AcapSetupServer TryStart(StandInDevice device)
        {
            var listener = Listen(device, Port, "setup server");
            return listener == null ? null : new AcapSetupServer(device, listener);
        }

        protected override async Task ServeAsync(SslStream tls, string applicationCertificate)
        {
            var session = new AcapSetupSession(applicationCertificate);
            while (!Stopping)
            {
                var operation = await ReadInt32Async(tls);
                if (operation == null)
                {
                    return;
                }

                var length = await ReadInt32Async(tls) ?? 0;
                var text = Encoding.UTF8.GetString(await ReadAsync(tls, length) ?? new byte[0]);
                byte[] answer;
                var code = Handle(session, operation.Value, text, out answer);
                if (session.IsDone)
                {
                    // Set up before the last answer goes out: the program reads the camera's parameter once it has it.
                    Device.CompleteRemoteAccessSetup(session);
                    await WriteAsync(tls, code, answer);
                    return;
                }

                await WriteAsync(tls, code, answer);
            }
        }

        private int Handle(AcapSetupSession session, int operation, string text, out byte[] answer)
        {
            answer = new byte[0];
            StandInNetwork.Trace(Device.SerialNumber + ": setup request " + operation);
            switch (operation)
            {
                case SetSalt:
                    session.Salt = text;
                    return Received;
                case SetAddress:
                    session.Addresses = text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    return Received;
                case SetSignature:
                    var values = text.Split('&').Select(pair => pair.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
                        .ToDictionary(pair => pair[0], pair => pair[1]);
                    string password;
                    if (!values.TryGetValue("Password", out password) || string.IsNullOrEmpty(password))
                    {
                        return Error;
                    }

                    session.Password = password;
                    session.PasswordSalt = values.TryGetValue("Salt", out var salt) ? salt : null;
                    using (var key = Device.AcapCertificate.GetRSAPrivateKey())
                    {
                        answer = key.SignData(Encoding.UTF8.GetBytes(text), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    }

                    return Received;
                case SetDeviceCredentials:
                    var credentials = text.Split(new[] { '&' }, 2);
                    if (session.Password == null || credentials.Length != 2 || credentials[0].Length == 0 || credentials[1].Length == 0)
                    {
                        return Error;
                    }

                    session.Token = credentials[0];
                    session.Secret = credentials[1];
                    return Received;
                default:
                    return Error;
            }
        }
    }

    /// <summary>
    /// A TLS server of the Remote Access ACAP on the camera's address: it shows the ACAP's certificate (issued to the camera's
    /// serial number) and asks for the application's.
    /// </summary>
    internal abstract class AcapTlsServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        protected AcapTlsServer(StandInDevice device, TcpListener listener)
        {
            Device = device;
            this.listener = listener;
            AcceptAsync().ContinueWith(t => StandInNetwork.Trace(device.SerialNumber + ": " + GetType().Name + " stopped"), TaskScheduler.Default);
        }

        protected StandInDevice Device { get; }

        protected bool Stopping => stop.IsCancellationRequested;

        public void Dispose()
        {
            stop.Cancel();
            listener.Stop();
        }

        /// <summary>A listener on the camera's address and the port; null (logged) when the port is taken there.</summary>
        protected static TcpListener Listen(StandInDevice device, int port, string what)
        {
            var listener = new TcpListener(device.IPAddress, port);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                StandInNetwork.Trace(device.SerialNumber + ": the Remote Access ACAP's " + what + " cannot listen on " + device.Address + ":" + port + " (" + e.SocketErrorCode + ")");
                return null;
            }

            StandInNetwork.Trace(device.SerialNumber + ": the Remote Access ACAP's " + what + " listens on " + device.Address + ":" + port);
            return listener;
        }

        /// <summary>Serves one connection, once TLS is on, from the application with that certificate (thumbprint).</summary>
        protected abstract Task ServeAsync(SslStream tls, string applicationCertificate);

        private async Task AcceptAsync()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(stop.Token);
                }
                catch (Exception e) when (e is OperationCanceledException || e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }

                _ = ServeClientAsync(client);
            }
        }

        private async Task ServeClientAsync(TcpClient client)
        {
            using (client)
            using (var tls = new SslStream(client.GetStream(), false))
            {
                try
                {
                    await tls.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                    {
                        ServerCertificate = Device.AcapCertificate,
                        ClientCertificateRequired = true,
                        RemoteCertificateValidationCallback = (sender, clientCertificate, chain, errors) => clientCertificate != null
                    }, stop.Token);

                    await ServeAsync(tls, new X509Certificate2(tls.RemoteCertificate).Thumbprint);
                }
                catch (Exception e) when (e is System.IO.IOException || e is System.Security.Authentication.AuthenticationException || e is OperationCanceledException)
                {
                    StandInNetwork.Trace(Device.SerialNumber + ": connection to the Remote Access ACAP ended: " + e.Message);
                }
            }
        }

        internal static X509Certificate2 CreateCertificate(string serialNumber)
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + serialNumber, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(serialNumber);
                request.CertificateExtensions.Add(names.Build());
                using (var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pkcs12), null, X509KeyStorageFlags.Exportable);
                }
            }
        }

        protected static async Task<int?> ReadInt32Async(SslStream stream)
        {
            var bytes = await ReadAsync(stream, 4);
            return bytes == null ? null : IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes, 0));
        }

        protected static async Task<byte[]> ReadAsync(SslStream stream, int length)
        {
            var buffer = new byte[length];
            var read = 0;
            while (read < length)
            {
                var count = await stream.ReadAsync(buffer, read, length - read);
                if (count == 0)
                {
                    return null;
                }

                read += count;
            }

            return buffer;
        }

        protected static async Task WriteAsync(SslStream stream, int code, byte[] data)
        {
            var message = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(code))
                .Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length)))
                .Concat(data).ToArray();
            await stream.WriteAsync(message, 0, message.Length);
            await stream.FlushAsync();
        }
    }

    /// <summary>
    /// The Remote Access ACAP's service server, while it runs and is set up: on the camera's address, port 2905, over TLS. A
    /// backup request (bytes 0 7 and an empty length, 0 0) makes the ACAP back up its configuration: answered 0 8 (done);
    /// anything else 0 9 (failed).
    /// </summary>
    internal sealed class AcapServiceServer : AcapTlsServer
    {
        public const int Port = 2905;

        private AcapServiceServer(StandInDevice device, TcpListener listener)
            : base(device, listener)
        {
        }

        public static AcapServiceServer TryStart(StandInDevice device)
        {
            var listener = Listen(device, Port, "service server");
            return listener == null ? null : new AcapServiceServer(device, listener);
        }

        protected override async Task ServeAsync(SslStream tls, string applicationCertificate)
        {
            var request = await ReadAsync(tls, 4);
            var isBackup = request != null && request[0] == 0 && request[1] == 7 && request[2] == 0 && request[3] == 0;
            if (isBackup)
            {
                Device.RecordRemoteAccessBackup();
            }

            var answer = new byte[] { 0, (byte)(isBackup ? 8 : 9) };
            await tls.WriteAsync(answer, 0, answer.Length);
            await tls.FlushAsync();
        }
    }

    /// <summary>What one setup connection has given the ACAP so far.</summary>
    internal sealed class AcapSetupSession
    {
        public AcapSetupSession(string applicationCertificate)
        {
            ApplicationCertificate = applicationCertificate;
        }

        public string ApplicationCertificate { get; }

        public string Salt { get; set; }

        public string[] Addresses { get; set; }

        public string Password { get; set; }

        public string PasswordSalt { get; set; }

        public string Token { get; set; }

        public string Secret { get; set; }

        public bool IsDone => Token != null;
    }
}
