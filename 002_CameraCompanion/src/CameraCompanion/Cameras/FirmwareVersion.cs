using System;

namespace CameraCompanion.Cameras
{
    public static class FirmwareVersion
    {
        /// <summary>
        /// The oldest firmware a camera may have to be added: the add-cameras page shows an older one as invalid firmware.
        /// The tree names no value; 5.40 is the oldest the program's own code tells apart (audio configuration asks for
        /// 5.40.9.2).
        /// </summary>
        public static readonly Version MinimumSupportedVersion = new Version(5, 40);

        /// <summary>
        /// The first firmware with view areas: an older camera has one view, unless it is a fisheye camera.
        /// </summary>
        public static readonly Version MinimumViewAreasVersion = new Version(5, 50);
    }
}
