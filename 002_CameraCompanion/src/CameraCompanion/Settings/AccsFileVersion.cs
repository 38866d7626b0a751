/*
 * Product-level setting exposing a fixed Version, defaulting to 1.0, through IAccsFileVersion.
 */
using System;
using CameraCompanion.Sites.Import.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class AccsFileVersion : ProductSetting<Version>, IAccsFileVersion
    {
        public AccsFileVersion()
            : base(new Version("1.0"))
        {
        }
    }
}
