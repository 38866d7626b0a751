/*
 * Product setting whose value is the running operating system's version, captured at construction.
 */
using System;
using Common.OS;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class OSVersion : ProductSetting<Version>, IOSVersion
    {
        public OSVersion()
            : base(Environment.OSVersion.Version)
        {
        }
    }
}
