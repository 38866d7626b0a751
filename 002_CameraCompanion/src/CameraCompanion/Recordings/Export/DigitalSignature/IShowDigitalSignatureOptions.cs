/*
 * Readable, writable application setting: whether digital signature options show.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Export.DigitalSignature
{
    public interface IShowDigitalSignatureOptions : IApplicationSetting<bool>, IReadWriteSetting<bool>
    {
    }
}
