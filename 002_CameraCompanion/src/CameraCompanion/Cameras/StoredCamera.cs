namespace CameraCompanion.Cameras
{
    public class StoredCamera
    {
        public StoredCamera(CameraSerializable cameraSerializable)
        {
        }
    }
}
