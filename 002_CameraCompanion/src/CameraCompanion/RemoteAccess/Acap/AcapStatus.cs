/*
 * States reported for the ACAP, covering credentials, installation, configuration, running,
 * connectivity and teardown; Ok comes first, so it is the zero default.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    public enum AcapStatus
    {
        Ok,
        NoContact,
        InvalidCredentials,
        Error,
        NotSupported,
        Configuring,
        Disabling,
        Running,
        Started,
        Stopped,
        NotInstalled,
        WaitingToBeConfigured,
        CheckingStatus,
        CheckingConnectivity,
        NoConnectivity,
        NoInternetConnection,
        UpnpConnected,
        ConfiguringRemote,
        Deconfiguring,
        TurningOn
    }
}
