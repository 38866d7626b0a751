namespace CameraCompanion.Sites.Import
{
    /// <summary>
    /// A camera as a site file holds it: where it is reached, its video source, serial number and name.
    /// </summary>
    public class ExportCamera
    {
        public ExportCamera(string name, string address, int port, string serialNumber, int videoSourceIndex)
        {
            Name = name;
            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            VideoSourceIndex = videoSourceIndex;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public string SerialNumber { get; private set; }

        public int VideoSourceIndex { get; private set; }
    }
}
