// Stand-in for the Remote Access ACAP's own setup server on a camera: while the ACAP runs and waits for its one-time setup,
// it answers the program's setup protocol over TLS on the camera's address, port 2902 (the port the program connects to).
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
    internal sealed class AcapSetupServer : IDisposable
    {
        public const int Port = 2902;

        private const int Received = 1;
        private const int Error = 2;
        private const int SetSignature = 2;
        private const int SetAddress = 3;
        private const int SetDeviceCredentials = 4;
        private const int SetSalt = 5;

        private readonly StandInDevice device;
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        private AcapSetupServer(StandInDevice device, TcpListener listener)
        {
            this.device = device;
            this.listener = listener;
            certificate = CreateCertificate(device.SerialNumber);
            AcceptAsync().ContinueWith(t => StandInNetwork.Trace(device.SerialNumber + ": setup server stopped"), TaskScheduler.Default);
        }

        /// <summary>Starts listening on the camera's address; null (logged) when the port is taken there.</summary>
        public static AcapSetupServer TryStart(StandInDevice device)
        {
            var listener = new TcpListener(device.IPAddress, Port);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                StandInNetwork.Trace(device.SerialNumber + ": the Remote Access ACAP's setup server cannot listen on " + device.Address + ":" + Port + " (" + e.SocketErrorCode + ")");
                return null;
            }

            StandInNetwork.Trace(device.SerialNumber + ": the Remote Access ACAP waits for its setup on " + device.Address + ":" + Port);
            return new AcapSetupServer(device, listener);
        }

        public void Dispose()
        {
            stop.Cancel();
            listener.Stop();
        }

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

                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            using (var tls = new SslStream(client.GetStream(), false))
            {
                try
                {
                    await tls.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                    {
                        ServerCertificate = certificate,
                        ClientCertificateRequired = true,
                        RemoteCertificateValidationCallback = (sender, clientCertificate, chain, errors) => clientCertificate != null
                    }, stop.Token);

                    var session = new AcapSetupSession(new X509Certificate2(tls.RemoteCertificate).Thumbprint);
                    while (!stop.IsCancellationRequested)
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
                        await WriteAsync(tls, code, answer);
                        if (session.IsDone)
                        {
                            device.CompleteRemoteAccessSetup(session);
                            return;
                        }
                    }
                }
                catch (Exception e) when (e is System.IO.IOException || e is System.Security.Authentication.AuthenticationException || e is OperationCanceledException)
                {
                    StandInNetwork.Trace(device.SerialNumber + ": setup connection ended: " + e.Message);
                }
            }
        }

        private int Handle(AcapSetupSession session, int operation, string text, out byte[] answer)
        {
            answer = new byte[0];
            StandInNetwork.Trace(device.SerialNumber + ": setup request " + operation);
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
                    using (var key = certificate.GetRSAPrivateKey())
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

        private static X509Certificate2 CreateCertificate(string serialNumber)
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

        private static async Task<int?> ReadInt32Async(SslStream stream)
        {
            var bytes = await ReadAsync(stream, 4);
            return bytes == null ? (int?)null : IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes, 0));
        }

        private static async Task<byte[]> ReadAsync(SslStream stream, int length)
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

        private static async Task WriteAsync(SslStream stream, int code, byte[] data)
        {
            var message = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(code))
                .Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(data.Length)))
                .Concat(data).ToArray();
            await stream.WriteAsync(message, 0, message.Length);
            await stream.FlushAsync();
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
