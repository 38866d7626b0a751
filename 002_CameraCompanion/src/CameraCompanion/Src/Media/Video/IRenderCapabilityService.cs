/*
 * Reports whether hardware rendering and WPF dewarping are supported.
 */
namespace CameraCompanion.Media.Video
{
    internal interface IRenderCapabilityService
    {
        bool IsHardwareRenderingSupported { get; }
        bool IsWPFDewarpSupported { get; }
    }
}
