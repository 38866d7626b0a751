using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    /// <summary>
    /// The presets of the camera shown, to send its PTZ head to one of them.
    /// </summary>
    public interface IPtzPresetsControlViewModel
    {
        /// <summary>Whether the camera shown pans and tilts.</summary>
        bool HasPtzSupport { get; }

        /// <summary>Reads whether the camera pans and tilts and its presets.</summary>
        Task UpdatePtzCapabilities(Camera camera);
    }
}
