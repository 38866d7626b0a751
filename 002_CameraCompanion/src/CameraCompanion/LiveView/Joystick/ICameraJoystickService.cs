using System;

namespace CameraCompanion.LiveView.Joystick
{
    public interface ICameraJoystickService
    {
        event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        void DeactivateJoystickSetCamera();

        void StartMonitoring();
    }
}
