using System.Collections.Generic;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private
{
    /// <summary>
    /// The frequency of the power lines in a nation, by its Windows geographical location id: lights flicker at it, and a
    /// camera that captures at the same frequency shows no flicker.
    /// </summary>
    internal class PowerLineFrequency : IPowerLineFrequency
    {
        // Nations whose grid runs at 60 Hz (Table of Geographical Locations, GEOID).
        private static readonly HashSet<int> Nations60Hz = new HashSet<int>
        {
            244, // United States
            39,  // Canada
            166, // Mexico
            32,  // Brazil
            134, // Korea
            237, // Taiwan
            201, // Philippines
            205, // Saudi Arabia
            51,  // Colombia
            249, // Venezuela
            187, // Peru
            66,  // Ecuador
            54,  // Costa Rica
            192, // Panama
            99,  // Guatemala
            106, // Honduras
            182, // Nicaragua
            72   // El Salvador
        };

        // Nations whose grid runs at 50 Hz in some regions and 60 Hz in others.
        private static readonly HashSet<int> NationsBoth = new HashSet<int>
        {
            122  // Japan
        };

        public RegionFrequency GetFrequency(int geoId)
        {
            if (geoId == LocationService.NotAvailable || NationsBoth.Contains(geoId))
            {
                return RegionFrequency.AC50And60Hz;
            }

            return Nations60Hz.Contains(geoId) ? RegionFrequency.AC60Hz : RegionFrequency.AC50Hz;
        }
    }
}
