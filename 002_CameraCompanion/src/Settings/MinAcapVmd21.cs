/*
 * Read-only application setting fixed to "1.10" and exposed as a Version through the
 * motion-detection minimum-version interface.
 */
namespace CameraCompanion.Settings
{
    using System;
    using Core.Components.Settings;
    using Services.Components.MotionDetection.Vmd2;

    public class MinAcapVmd21 : ApplicationReadOnlySetting<string>, IMinAcapVmd2Setting
    {
        public MinAcapVmd21()
            : base("1.10")
        {
        }

        public Version MinVersion
        {
            get
            {
                // Parsed on each read; Version.Parse("1.10") gives major 1 and minor 10, which
                // compares above 1.9.
                return Version.Parse(Value);
            }
        }
    }
}
