using System;

namespace CameraCompanion.Cameras
{
    public class CameraId
    {
        private readonly Guid id;

        public CameraId(Guid id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return id.ToString();
        }
    }
}
