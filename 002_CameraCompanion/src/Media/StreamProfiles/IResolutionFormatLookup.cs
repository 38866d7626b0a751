using System.Windows;

namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Tells the video formats that are not stretched to fill their cell: corridor (portrait) and panorama.
    /// </summary>
    internal interface IResolutionFormatLookup
    {
        bool IsCorridorOrPanorama(Size resolution);
    }
}
