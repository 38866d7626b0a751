/*
 * A read-write application site setting that holds the serializable camera list.
 */
using Common.Settings;

namespace CameraCompanion.Cameras
{
    public interface ICameraListSetting : IApplicationSiteSetting<SerializableList<CameraSerializable>>, IReadWriteSetting<SerializableList<CameraSerializable>>
    {
    }
}
