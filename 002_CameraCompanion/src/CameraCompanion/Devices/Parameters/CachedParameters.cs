namespace CameraCompanion.Devices.Parameters
{
    /// <summary>
    /// What the parameters cache learnt of a camera.
    /// </summary>
    public class CachedParameters
    {
        private const int OneVideoSource = 1;

        public CachedParameters(int sourceCount, bool hasPirSupport, bool hasApplicationSupport, bool hasVmd3Support, bool hasMultipleViews, bool isLightSupported)
        {
            IsMultiplePortDevice = sourceCount > OneVideoSource;
            HasPirSupport = hasPirSupport;
            HasApplicationSupport = hasApplicationSupport;
            HasVmd3Support = hasVmd3Support;
            IsMultipleViewDevice = hasMultipleViews;
            HasLightSupport = isLightSupported;
        }

        public bool IsMultiplePortDevice { get; private set; }

        public bool IsMultipleViewDevice { get; private set; }

        public bool HasPirSupport { get; private set; }

        public bool HasApplicationSupport { get; private set; }

        public bool HasVmd3Support { get; private set; }

        public bool HasLightSupport { get; private set; }
    }
}
