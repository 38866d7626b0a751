// Stand-in for the maker's library Telvonex.Vapix: what a video source's PTZ control can do.
namespace Telvonex.Vapix.Ptz
{
    public class PtzCapabilities
    {
        public PtzCapabilities(bool hasPtzSupport, bool hasZoomSupport, bool hasPresetSupport)
        {
            HasPtzSupport = hasPtzSupport;
            HasZoomSupport = hasZoomSupport;
            HasPresetSupport = hasPresetSupport;
        }

        /// <summary>Pans and tilts.</summary>
        public bool HasPtzSupport { get; private set; }

        public bool HasZoomSupport { get; private set; }

        /// <summary>Goes to presets kept on the device.</summary>
        public bool HasPresetSupport { get; private set; }
    }
}
