namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IConnectionInfoConverter
    {
        /// <summary>
        /// Produces the remote form of the given connection info.
        /// </summary>
        DeviceConnectionInfo ConvertToRemote(DeviceConnectionInfo connectionInfo);
    }
}
