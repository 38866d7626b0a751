using System;
using System.Collections.Generic;
using CameraCompanion.Sites.Import;

namespace CameraCompanion.Sites
{
    /// <summary>
    /// What a site file holds: the version of its format and, when the program reads that version, its cameras.
    /// </summary>
    public class SiteInfo
    {
        public SiteInfo(Version fileVersion, IList<ExportCamera> cameras)
        {
            FileVersion = fileVersion;
            Cameras = cameras;
        }

        public Version FileVersion { get; private set; }

        public IList<ExportCamera> Cameras { get; private set; }
    }
}
