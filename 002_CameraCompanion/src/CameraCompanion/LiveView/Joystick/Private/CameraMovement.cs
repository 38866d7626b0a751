/*
 * Immutable set of pan, tilt and zoom speeds that CameraJoystickService builds from each joystick
 * move and queues for the PTZ move sender.
 */
namespace CameraCompanion.LiveView.Joystick.Private
{
    internal class CameraMovement
    {
        public CameraMovement(int panSpeed, int tiltSpeed, int zoomSpeed)
        {
            this.PanSpeed = panSpeed;
            this.TiltSpeed = tiltSpeed;
            this.ZoomSpeed = zoomSpeed;
        }     
        
        public int PanSpeed { get; private set; }

        public int TiltSpeed { get; private set; }

        public int ZoomSpeed { get; private set; }
    }
}
