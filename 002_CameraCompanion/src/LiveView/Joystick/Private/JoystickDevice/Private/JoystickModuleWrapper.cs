/*
 * Adapts the joystick library's device and callback interface for Joystick. A device is chosen by
 * scanning for the branded name, falling back to the first device. Dead zone, overlap and
 * threshold depend on whether that device carries the brand name. Per-axis configuration goes
 * through SetConfiguration, which turns COM failures into JoystickException. Device moves and
 * button presses are re-raised as .NET events with their raw values, while error and status
 * callbacks are only logged.
 */
using Telvonex.Core.Logging;
using TelvonexJoystickModuleLib;
using System;
using System.Runtime.InteropServices;

namespace CameraCompanion.LiveView.Joystick.Private.JoystickDevice.Private
{
    // ReSharper disable once ClassTooBig
    internal partial class JoystickModuleWrapper : IJoystickModuleWrapper
    {
        private const string TelvonexJoystickName = "TELVONEX";
        /// <summary>
        /// Generic devices get a wider dead zone and overlap than the branded one.
        /// </summary>
        private const int GenericDeadZone = 250;
        private const int GenericOverlap = 50;
        private const int TelvonexDeadZone = 50;
        private const int TelvonexOverlap = 10;
        private const int JoystickAxisX = 0;
        private const int JoystickAxisY = 1;
        private const int JoystickAxisZ = 2;
        private const int DefaultThreshold = 1;
        private const int DefaultSensitivity = 1;
        private const float DefaultCurveCoeff = 0.5f;
        private const bool DefaultInvertedYAxis = false;
        private const bool DefaultInvertedAxis = false;
        /// <summary>
        /// IsActivated is true only when the device status equals this value.
        /// </summary>
        private const int JoystickActivatedStatus = 7;

        private bool hasTelvonexName;
        private TelvonexJoystick currentJoystickDevice;
        private TelvonexJoystickHandler joystickHandler;

        public event EventHandler<JoystickMoveEventArgs> JoystickMove;
        public event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        public bool IsTelvonexJoystick
        {
            get
            {
                // Requires both a selected device and the name flag, so with no device the generic
                // settings apply.
                return this.currentJoystickDevice != null && hasTelvonexName;
            }
        }

        public bool IsActivated
        {
            get
            {
                return this.currentJoystickDevice != null && this.currentJoystickDevice.Status == JoystickActivatedStatus;
            }
        }

        private int DeadZone
        {
            get
            {
                return IsTelvonexJoystick ? TelvonexDeadZone : GenericDeadZone;
            }
        }

        private int Overlap
        {
            get
            {
                return IsTelvonexJoystick ? TelvonexOverlap : GenericOverlap;
            }
        }
        
        private static bool HasTelvonexName(TelvonexJoystick joystick)
        {
            // The substring match is case-sensitive, so a name containing the brand in lower case
            // does not count.
            return joystick.Name.Contains(TelvonexJoystickName);
        }

        private void SetConfiguration(int axis, int deadzone, int overlap, bool invertedAxis)
        {
            try
            {
                // Threshold, sensitivity and curve are always the defaults; only the axis, dead
                // zone, overlap and inversion vary between calls.
                this.currentJoystickDevice.SetConfiguration(axis, deadzone, overlap, DefaultThreshold, DefaultSensitivity, DefaultCurveCoeff, invertedAxis);
            }
            catch (COMException comException)
            {
                // Both COM failure kinds become JoystickException, which Joystick's monitor loop
                // catches and logs.
                throw new JoystickException("Error configuring joystick.", comException);
            }
            catch (InvalidComObjectException comObjectException)
            {
                throw new JoystickException("Error configuring joystick.", comObjectException);
            }
        }

        private static void JoystickDeviceError(int joystickId, int errorCode, string errorInfo)
        {
            Log.Info("Joystick error, normal when set config. Joystick id: {0}, errorcode: {1}, errorinfo: {2}", joystickId, errorCode, errorInfo);
        }

        private static void JoystickDeviceStatusChange(int joystickId, int oldStatus, int newStatus)
        {
            Log.Info("Joystick status change. Joystick id: {0}, oldstatus: {1}, newstatus: {2}", joystickId, oldStatus, newStatus);
        }

        private void JoystickDeviceMove(int joystickId, int x, int y, int z)
        {
            if (this.JoystickMove != null)
            {
                // Values pass through unchanged; Joystick does the Y inversion and threshold
                // filtering.
                this.JoystickMove(this, new JoystickMoveEventArgs(x, y, z));
            }
        }

        private void JoystickDeviceButtonDown(int joystickId, int buttonIndex)
        {
            if (this.JoystickButtonDown != null)
            {
                this.JoystickButtonDown(this, new JoystickButtonDownEventArgs(buttonIndex));
            }
        }

        private TelvonexJoystick GetJoystick(int nbrJoysticks)
        {
            for (var joystickIndex = 0; joystickIndex < nbrJoysticks; joystickIndex++)
            {
                // Example: with three devices where only the one at index 2 has the brand name,
                // that device is returned. If none match, index 0 is fetched again.
                var joystick = joystickHandler.GetJoystick(joystickIndex);
                if (HasTelvonexName(joystick))
                {
                    return joystick;
                }
            }

            return joystickHandler.GetJoystick(0);
        }
    }
}
