/*
 * Readable, writable application setting holding the hardware decoding choice.
 */
using Common.Settings;

namespace CameraCompanion.Media.Video
{
    public interface IHardwareDecodingSetting : IApplicationSetting<HardwareDecodingSerializable>, IReadWriteSetting<HardwareDecodingSerializable>
    {
    }
}
