/*
 * Holds one release listed in the update feed: its version, release date and language codes, all
 * set only in the constructor; only the version is checked for null.
 */
using System;
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using Common;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private.UpdateInfo
{
    internal class ProductVersion
    {
        public ProductVersion(Version version, DateTime releaseDate, IEnumerable<string> languages)
        {
            Parameter.RequiresNotNull(version, "version");

            Version = version;
            ReleaseDate = releaseDate;
            Languages = languages;
        }

        public Version Version { get; private set; }

        public DateTime ReleaseDate { get; private set; }

        public IEnumerable<string> Languages { get; private set; }
    }
}
