// Stand-in for the maker's library Telvonex.MediaStreaming: the ASF file writer at the end of an export's filter chain.
// It writes no real ASF: the file is a plain header (the source, its tilt orientation and whether it is signed), then
// each frame it gets in the wire form of MediaFrameFormat, in the order it gets them. With a digital signature (a
// password) the file ends with one more Data frame holding "SIGNATURE HMAC-SHA256 <hex>", the HMAC of every byte
// before it keyed with the password, so that the file player can tell whether the file was changed.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Telvonex.Core.Logging;

namespace Telvonex.MediaStreaming
{
    public interface IAsfWriter : IMediaFrameWriteFilter
    {
        string FilePath { get; }
    }

    public class AsfWriter : IAsfWriter
    {
        public const string FileMagic = "TELVONEX ASF STAND-IN";
        public const string SignaturePrefix = "SIGNATURE HMAC-SHA256 ";

        private readonly string digitalSignature;
        private readonly object source;
        private readonly object tiltOrientation;
        private FileStream file;
        private IncrementalHash hash;

        public AsfWriter(string filePath, string digitalSignature, object source, object tiltOrientation)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            FilePath = filePath;
            this.digitalSignature = digitalSignature;
            this.source = source;
            this.tiltOrientation = tiltOrientation;
        }

        public string FilePath { get; }

        private bool IsSigned => !string.IsNullOrEmpty(digitalSignature);

        public void Start()
        {
            try
            {
                file = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.Read);
                hash = IsSigned ? IncrementalHash.CreateHMAC(HashAlgorithmName.SHA256, Encoding.UTF8.GetBytes(digitalSignature)) : null;
                var header = string.Format(CultureInfo.InvariantCulture, "{0}\nSource: {1}\nTiltOrientation: {2}\nDigitalSignature: {3}\n\n",
                    FileMagic, source, tiltOrientation, IsSigned ? "HMAC-SHA256" : "none");
                Append(Encoding.UTF8.GetBytes(header));
                Log.Debug("Writing {0}", FilePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Close();
                throw new MediaException("Could not create " + FilePath + ": " + e.Message, e);
            }
        }

        public void Write(MediaFrame mediaFrame)
        {
            if (file == null)
            {
                throw new InvalidOperationException("The ASF writer is not started.");
            }

            try
            {
                Append(MediaFrameFormat.ToByteArray(mediaFrame));
            }
            catch (IOException e)
            {
                throw new MediaException("Could not write " + FilePath + ": " + e.Message, e);
            }
        }

        public void Stop()
        {
            if (file == null)
            {
                return;
            }

            try
            {
                if (hash != null)
                {
                    var signature = Convert.ToHexString(hash.GetHashAndReset());
                    var frame = new MediaFrame(MajorFormat.Data, DateTime.MinValue, false, Encoding.ASCII.GetBytes(SignaturePrefix + signature));
                    var bytes = MediaFrameFormat.ToByteArray(frame);
                    file.Write(bytes, 0, bytes.Length);
                }

                file.Flush();
            }
            finally
            {
                Close();
            }
        }

        private void Append(byte[] bytes)
        {
            file.Write(bytes, 0, bytes.Length);
            hash?.AppendData(bytes);
        }

        private void Close()
        {
            file?.Dispose();
            file = null;
            hash?.Dispose();
            hash = null;
        }
    }
}
