/*
 * Links a joystick to one camera; monitoring starts on its own call, and button presses arrive as
 * events.
 */
using System;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Joystick
{
    public interface ICameraJoystickService
    {
        event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        void SetCamera(Camera camera);

        void DeactivateJoystickSetCamera();

        void StartMonitoring();
    }
}
