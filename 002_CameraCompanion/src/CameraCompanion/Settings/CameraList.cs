/*
 * Per-site application setting holding the serialized camera list; it defaults to an empty list
 * rather than null.
 */
using CameraCompanion.Cameras;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraList : ApplicationSiteSetting<SerializableList<CameraSerializable>>, ICameraListSetting
    {
        public CameraList()
            : base(new SerializableList<CameraSerializable>())
        {
        }
    }
}
