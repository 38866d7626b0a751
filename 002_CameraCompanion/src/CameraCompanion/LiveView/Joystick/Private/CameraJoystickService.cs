/*
 * Connects a joystick device to camera PTZ control. The constructor subscribes to the joystick's
 * move and button events. SetCamera then creates a new cancellation source and two ItemWaiter
 * queues and hands them to the move and preset senders, which keep working until that source is
 * cancelled. Each move event is scaled down and queued as a CameraMovement, buttons below
 * PresetButtons are queued as preset indexes, and higher buttons are raised again through
 * JoystickButtonDown. Until SetCamera has run with a non-null camera, both queues are null, so
 * moves and preset buttons are dropped.
 */
namespace CameraCompanion.LiveView.Joystick.Private
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.LiveView.Joystick.Private.JoystickDevice;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "It is not vital to dispose CancellationTokenSource.")]
    [SingleInstance]
    internal class CameraJoystickService : ICameraJoystickService
    {
        /// <summary>
        /// Buttons 0 to 3 select presets, and index 4 and above are forwarded instead.
        /// </summary>
        private const int PresetButtons = 4;
        /// <summary>
        /// Raw axis values are integer-divided by this, so 57 becomes a speed of 5 and -57 becomes
        /// -5.
        /// </summary>
        private const int JoystickMovementDivider = 10;

        private readonly IJoystick joystick;

        private readonly ICameraPtzMoveSender cameraPtzMoveSender;
        private readonly ICameraPtzPresetSender cameraPtzPresetSender;

        /// <summary>
        /// One source feeds both senders and both queues of the current camera, so a single Cancel
        /// stops all of them.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        private IItemWaiter<CameraMovement> movements;

        private ItemWaiter<int> ptzPresetIndexCollection;

        public CameraJoystickService(IJoystick joystick, ICameraPtzMoveSender cameraPtzMoveSender, ICameraPtzPresetSender cameraPtzPresetSender)
        {
            this.joystick = joystick;
            this.cameraPtzMoveSender = cameraPtzMoveSender;
            this.cameraPtzPresetSender = cameraPtzPresetSender;

            this.joystick.JoystickButtonDown += this.OnJoystickButtonDown;
            this.joystick.JoystickMove += this.OnJoystickMove;
        }

        public event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        public void SetCamera(Camera camera)
        {
            // Cancels the previous camera's senders before new ones start, so passing null only
            // stops sending.
            this.DeactivateJoystickSetCamera();

            if (camera != null)
            {
                Log.Debug("Start sending movement and presets to serial: {0}, address: {1}, port: {2}", camera.SerialNumber, camera.Address, camera.Port);
                this.cancellationTokenSource = new CancellationTokenSource();

                this.movements = new ItemWaiter<CameraMovement>(this.cancellationTokenSource.Token);
                this.ptzPresetIndexCollection = new ItemWaiter<int>(this.cancellationTokenSource.Token);

                // Neither call is awaited here; the token passed in is what later stops them.
                this.cameraPtzMoveSender.StartSendingCameraMovementsAsync(camera, this.movements, this.cancellationTokenSource.Token);
                this.cameraPtzPresetSender.StartSendingGotoPresetAsync(camera, this.ptzPresetIndexCollection, this.cancellationTokenSource.Token);
            }
        }

        public void DeactivateJoystickSetCamera()
        {
            // Does nothing until SetCamera has run once with a camera.
            if (this.cancellationTokenSource != null)
            {
                Log.Debug("Cancel sending movement and presets to camera.");
                this.cancellationTokenSource.Cancel();
            }
        }

        public void StartMonitoring()
        {
            this.joystick.StartMonitoring();
        }

        public void StopMonitoring()
        {
            this.joystick.StopMonitoring();
        }

        private void OnJoystickMove(object sender, JoystickMoveEventArgs joystickMoveEventArgs)
        {
            // All three axes use the same scaling, so raw values from -9 to 9 all give a speed of
            // 0.
            int panSpeed = CalcuclateJoystickMovement(joystickMoveEventArgs.X);
            int tiltSpeed = CalcuclateJoystickMovement(joystickMoveEventArgs.Y);
            int zoomSpeed = CalcuclateJoystickMovement(joystickMoveEventArgs.Z);

            if (this.movements == null)
            {
                return;
            }

            this.movements.Add(new CameraMovement(panSpeed, tiltSpeed, zoomSpeed));
            Log.Debug("Added joystick movement in event. X: {0} Y: {1} Z: {2}", panSpeed, tiltSpeed, zoomSpeed);
        }

        private void OnJoystickButtonDown(object sender, JoystickButtonDownEventArgs e)
        {
            // Preset buttons are queued only while a camera is set, and they are never forwarded.
            if (e.ButtonIndex < PresetButtons && this.ptzPresetIndexCollection != null)
            {
                this.ptzPresetIndexCollection.Add(e.ButtonIndex);
                Log.Debug("Added joystick button in event. ButtonIndex: {0}", e.ButtonIndex);
            }

            // Buttons from PresetButtons upward go to subscribers; the live view uses indexes 4
            // and 5 to step between cameras.
            if (this.JoystickButtonDown != null && e.ButtonIndex >= PresetButtons)
            {
                this.JoystickButtonDown(sender, e);
            }
        }

        /// <summary>
        /// Integer division truncates toward zero, so the sign of the axis value is kept.
        /// </summary>
        private static int CalcuclateJoystickMovement(int joystickMovement)
        {
            return joystickMovement / JoystickMovementDivider;
        }
    }
}
