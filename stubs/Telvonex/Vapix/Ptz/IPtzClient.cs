// Stand-in for the maker's library Telvonex.Vapix: the PTZ control of a video source.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Ptz
{
    public interface IPtzClient
    {
        Task<PtzCapabilities> GetPtzCapabilitiesAsync(VapixVideoSource videoSource, CancellationToken ct);

        /// <summary>Pans and tilts at these speeds (-100..100; 0, 0 stops) until told otherwise.</summary>
        Task ContinuousPanTiltMoveAsync(VapixVideoSource videoSource, int panSpeed, int tiltSpeed, CancellationToken ct);

        /// <summary>Zooms at this speed (-100..100; 0 stops) until told otherwise.</summary>
        Task ContinuousZoomMoveAsync(VapixVideoSource videoSource, int zoomSpeed, CancellationToken ct);

        /// <summary>The names of the presets kept on the device for the video source, in its order.</summary>
        Task<IList<string>> GetPresetNamesAsync(VapixVideoSource videoSource, CancellationToken ct);

        Task GotoPresetAsync(VapixVideoSource videoSource, string presetName, CancellationToken ct);

        /// <summary>Moves one step in the direction.</summary>
        Task MoveAsync(VapixVideoSource videoSource, PtzDirection direction, CancellationToken ct);

        /// <summary>Zooms by this many steps (negative: out).</summary>
        Task RelativeZoomAsync(VapixVideoSource videoSource, int steps, CancellationToken ct);

        /// <summary>Points the video source at (x, y) of its image as shown at imageWidth x imageHeight.</summary>
        Task CenterOnPointAsync(VapixVideoSource videoSource, int x, int y, int imageWidth, int imageHeight, CancellationToken ct);
    }
}
