namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards.Private
{
    /// <summary>
    /// A video controller as Windows lists it: its place in the list, name and plug and play device id.
    /// </summary>
    internal class VideoController
    {
        public VideoController(uint index, string name, string pnpDeviceId)
        {
            Index = index;
            Name = name;
            PnpDeviceId = pnpDeviceId;
        }

        public uint Index { get; private set; }

        public string Name { get; private set; }

        public string PnpDeviceId { get; private set; }
    }
}
