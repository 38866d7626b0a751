/*
 * Reports whether hardware rendering and WPF dewarping are supported.
 */
namespace CameraCompanion.Components.Startup
{
    public interface IRenderCapabilityService
    {
        bool IsHardwareRenderingSupported { get; }
        bool IsWPFDewarpSupported { get; }
    }
}
