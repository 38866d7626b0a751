namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    /// <summary>
    /// A request of the Remote Access ACAP's setup protocol: what is asked (written as the operation code) and its text.
    /// </summary>
    internal class SetupRequest : ISetupRequest
    {
        public SetupRequest(AcapRequestType requestType, string message)
        {
            RequestType = requestType;
            Message = message ?? string.Empty;
        }

        public AcapRequestType RequestType { get; private set; }

        public string Message { get; private set; }

        public override string ToString()
        {
            return RequestType.ToString();
        }
    }
}
