namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    using System.Text;

    /// <summary>
    /// An answer of the Remote Access ACAP's setup protocol: its response code and the data that came with it.
    /// </summary>
    internal class SetupResponse
    {
        public SetupResponse(ResponseCode responseCode, byte[] rawMessage)
        {
            ResponseCode = responseCode;
            RawMessage = rawMessage ?? new byte[0];
        }

        public ResponseCode ResponseCode { get; private set; }

        public byte[] RawMessage { get; private set; }

        public string Message
        {
            get { return Encoding.UTF8.GetString(RawMessage); }
        }
    }
}
