using System;
using Telvonex.Core.Logging;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// The user's location as Windows keeps it (the nation of the user's region settings).
    /// </summary>
    internal class LocationService : ILocationService
    {
        /// <summary>What GetUserGeoID answers when no location is set (GEOID_NOT_AVAILABLE).</summary>
        public const int NotAvailable = -1;

        public int GetCurrentLocation()
        {
            try
            {
                return NativeMethods.GetUserGeoID(NativeMethods.GeoIdType.Nation);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                Log.Warn("Could not read the user's location: {0}", e.Message);
                return NotAvailable;
            }
        }
    }
}
