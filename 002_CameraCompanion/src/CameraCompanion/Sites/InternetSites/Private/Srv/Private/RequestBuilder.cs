/*
 * Assembles the bytes of a DNS SRV query: a twelve-byte header followed by one question whose name
 * is the host, prefixed with service and protocol labels. Every integer is written as two
 * big-endian bytes, and the name is rewritten as length-prefixed labels ending in a zero byte.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using JetBrains.Annotations;

    /// <summary>
    ///     Builds network request from parameter.
    /// </summary>
    internal class RequestBuilder : IRequestBuilder
    {
        private const string Service = "_telvonex-video";
        private const string Protocol = "._tcp.";

        // Standard query.
        private const ushort Flags = 0x0100;

        private const ushort Qdcount = 1;
        private const ushort Ancount = 0;
        private const ushort Nscount = 0;
        private const ushort Arcount = 0;

        /// <summary>
        /// DNS type code for SRV records, asked in class 1, the Internet class.
        /// </summary>
        private const ushort QType = 33;
        private const ushort QClass = 1;

        /// <summary>
        /// Picked once per builder from a cryptographic generator, so every request built by the
        /// same instance carries the same transaction id.
        /// </summary>
        private readonly ushort id = CreateId();

        /// <summary>
        ///     Get SRV record request.
        /// </summary>
        /// <param name="hostName"> Host name. </param>
        /// <returns> Returns SRV record request. </returns>
        public Request GetSrvRequest([NotNull] string hostName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(hostName);

            Log.Info("Creating SRV request for: {0}", hostName);
            return new Request(this.CreateHeader(), CreateQuestion(hostName));
        }

        private static ushort CreateId()
        {
            var idBytes = new byte[2];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(idBytes);
            }

            return BitConverter.ToUInt16(idBytes, 0);
        }

        private static byte[] CreateQuestion([NotNull] string hostName)
        {
            var question = new List<byte>();

            hostName = Service + Protocol + hostName;
            question.AddRange(GetBytes(hostName));
            question.AddRange(GetBytes(QType));
            question.AddRange(GetBytes(QClass));

            return question.ToArray();
        }

        private static byte[] GetBytes(ushort value)
        {
            // The cast to short only reaches the HostToNetworkOrder overload; the bytes come out
            // big-endian, so 33 becomes 0x00, 0x21.
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)value));
        }

        private static byte[] GetBytes([NotNull] string src)
        {
            if (!src.EndsWith(".", StringComparison.OrdinalIgnoreCase))
            {
                src += ".";
            }

            // After the dot is appended above, this matches only an empty or single-dot input,
            // which encodes as the lone zero byte of the root name.
            if (src == ".")
            {
                return new byte[1];
            }

            var buffer = new StringBuilder();
            var length = src.Length;

            // Placeholder for the first label's length; each dot later overwrites the slot in
            // front of its label, so a.bc. becomes 1 a 2 b c, and the trailing dot is then
            // replaced by the terminating zero.
            buffer.Append('\0');
            var i = 0;
            var partLength = 0;
            while (i < length)
            {
                buffer.Append(src[i]);
                if (src[i] == '.')
                {
                    // Because the buffer runs one character ahead of src, i - partLength is the
                    // slot before this label; the length is masked to one byte.
                    buffer[i - partLength] = (char)(partLength & 255);
                    partLength = -1;
                }

                ++i;
                ++partLength;
            }

            buffer[buffer.Length - 1] = '\0';

            return Encoding.ASCII.GetBytes(buffer.ToString());
        }

        [NotNull]
        private byte[] CreateHeader()
        {
            var header = new List<byte>();

            header.AddRange(GetBytes(this.id));
            header.AddRange(GetBytes(Flags));
            header.AddRange(GetBytes(Qdcount));
            header.AddRange(GetBytes(Ancount));
            header.AddRange(GetBytes(Nscount));
            header.AddRange(GetBytes(Arcount));

            return header.ToArray();
        }
    }
}
