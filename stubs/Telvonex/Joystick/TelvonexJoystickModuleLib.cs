// Stand-in for the maker's COM joystick module (TelvonexJoystickModuleLib): the joysticks attached to the computer.
// This machine has none attached: the handler counts none and has none to give.
using System.Runtime.InteropServices;

namespace TelvonexJoystickModuleLib
{
    public delegate void JoystickMoveEventHandler(int joystickId, int x, int y, int z);

    public delegate void JoystickButtonDownEventHandler(int joystickId, int buttonIndex);

    public delegate void JoystickStatusChangeEventHandler(int joystickId, int oldStatus, int newStatus);

    public delegate void JoystickErrorEventHandler(int joystickId, int errorCode, string errorInfo);

    /// <summary>The joysticks attached to the computer.</summary>
    public class TelvonexJoystickHandler
    {
        private const int InvalidArgument = unchecked((int)0x80070057);

        /// <summary>How many joysticks are attached (none on this machine).</summary>
        public int NumberOfJoysticks
        {
            get { return 0; }
        }

        /// <summary>The attached joystick of that index; a COM error when there is none.</summary>
        public TelvonexJoystick GetJoystick(int index)
        {
            throw new COMException("No joystick " + index + " is attached.", InvalidArgument);
        }
    }

    /// <summary>One attached joystick: its name, status (7: activated), configuration and events.</summary>
    public class TelvonexJoystick
    {
        private TelvonexJoystick()
        {
        }

        public event JoystickMoveEventHandler OnJoystickMove;

        public event JoystickButtonDownEventHandler OnButtonDown;

        public event JoystickStatusChangeEventHandler OnStatusChange;

        public event JoystickErrorEventHandler OnError;

        public string Name { get; private set; }

        public int Status { get; private set; }

        public void SetConfiguration(int axis, int deadZone, int overlap, int threshold, int sensitivity, float curveCoefficient, bool inverted)
        {
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }
    }
}
