using System;

namespace CameraCompanion.LiveView.Joystick.Private.JoystickDevice.Private
{
    /// <summary>
    /// The joystick module (COM) and the joystick it has activated.
    /// </summary>
    internal interface IJoystickModuleWrapper
    {
        event EventHandler<JoystickMoveEventArgs> JoystickMove;

        event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        bool IsTelvonexJoystick { get; }

        bool IsActivated { get; }

        void ActivateJoystick();

        void DeactivateJoystick();
    }
}
