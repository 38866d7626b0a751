/*
 * Carries joystick input as event data: the index of a pressed button, or the raw X, Y and Z axis
 * values of one movement, each set once in the constructor and read-only afterwards.
 */
namespace CameraCompanion.LiveView.Joystick
{
    using System;

    public class JoystickButtonDownEventArgs : EventArgs
    {
        public JoystickButtonDownEventArgs(int buttonIndex)
        {
            this.ButtonIndex = buttonIndex;
        }

        public int ButtonIndex { get; private set; }
    }

    public class JoystickMoveEventArgs : EventArgs
    {
        public JoystickMoveEventArgs(int x, int y, int z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }
    }
}
