using System;

namespace CameraCompanion.LiveView.Joystick.Private.JoystickDevice
{
    /// <summary>
    /// The joystick attached to the computer: its moves and buttons, while it is monitored.
    /// </summary>
    internal interface IJoystick
    {
        event EventHandler<JoystickMoveEventArgs> JoystickMove;

        event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        void StartMonitoring();

        void StopMonitoring();
    }
}
