/*
 * Activation creates the joystick handler once and reuses it, picks a device from the number
 * attached, and subscribes its move, button, status and error events. It then configures the X, Y
 * and Z axes and activates the device. Deactivation forgets the current device first, removes the
 * same four handlers, then deactivates the device. A COM failure in either is rethrown as a
 * JoystickException that keeps the original as its inner exception.
 */
using Telvonex.Core.Logging;
using TelvonexJoystickModuleLib;
using System.Runtime.InteropServices;

namespace CameraCompanion.LiveView.Joystick.Private.JoystickDevice.Private
{
    /// <summary>
    /// Activating and deactivating the joystick: the joystick module's first joystick with the maker's name (else its
    /// first), each axis configured, its events handed on.
    /// </summary>
    internal partial class JoystickModuleWrapper
    {
        public void ActivateJoystick()
        {
            try
            {
                // The handler is created only on the first activation; later activations reuse it.
                this.joystickHandler = this.joystickHandler ?? new TelvonexJoystickHandler();
                var nbrJoysticks = this.joystickHandler.NumberOfJoysticks;
                // With no joystick attached this returns without an error and leaves the current
                // device as it was.
                if (nbrJoysticks == 0)
                {
                    Log.Debug("No joystick attached.");
                    return;
                }

                this.currentJoystickDevice = this.GetJoystick(nbrJoysticks);
                this.hasTelvonexName = HasTelvonexName(this.currentJoystickDevice);
                Log.Info("Activating joystick {0}.", this.currentJoystickDevice.Name);

                // DeactivateJoystick removes exactly these four handlers, so a handler added here
                // must also be removed there.
                this.currentJoystickDevice.OnJoystickMove += this.JoystickDeviceMove;
                this.currentJoystickDevice.OnButtonDown += this.JoystickDeviceButtonDown;
                this.currentJoystickDevice.OnStatusChange += JoystickDeviceStatusChange;
                this.currentJoystickDevice.OnError += JoystickDeviceError;

                // All three axes take the same dead zone and overlap; only the Y axis has its own
                // inversion default.
                this.SetConfiguration(JoystickAxisX, this.DeadZone, this.Overlap, DefaultInvertedAxis);
                this.SetConfiguration(JoystickAxisY, this.DeadZone, this.Overlap, DefaultInvertedYAxis);
                this.SetConfiguration(JoystickAxisZ, this.DeadZone, this.Overlap, DefaultInvertedAxis);
                this.currentJoystickDevice.Activate();
            }
            catch (COMException comException)
            {
                // Callers catch one exception type for any COM failure.
                throw new JoystickException("Error activating joystick.", comException);
            }
            catch (InvalidComObjectException comObjectException)
            {
                throw new JoystickException("Error activating joystick.", comObjectException);
            }
        }

        public void DeactivateJoystick()
        {
            // The field is copied and cleared before anything can throw, so a second call returns
            // at once and the wrapper has no current device even if Deactivate fails.
            var joystick = this.currentJoystickDevice;
            if (joystick == null)
            {
                return;
            }

            this.currentJoystickDevice = null;
            joystick.OnJoystickMove -= this.JoystickDeviceMove;
            joystick.OnButtonDown -= this.JoystickDeviceButtonDown;
            joystick.OnStatusChange -= JoystickDeviceStatusChange;
            joystick.OnError -= JoystickDeviceError;

            try
            {
                joystick.Deactivate();
            }
            catch (COMException comException)
            {
                throw new JoystickException("Error deactivating joystick.", comException);
            }
            catch (InvalidComObjectException comObjectException)
            {
                throw new JoystickException("Error deactivating joystick.", comObjectException);
            }
        }
    }
}
