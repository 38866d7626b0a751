using System;

namespace CameraCompanion.Cameras
{
    public static class FirmwareVersion
    {
        /// <summary>
        /// The first firmware with view areas: an older camera has one view, unless it is a fisheye camera.
        /// </summary>
        public static readonly Version MinimumSupportedVersion = new Version(5, 40);

        public static readonly Version MinimumViewAreasVersion = new Version(5, 50);
    }
}
