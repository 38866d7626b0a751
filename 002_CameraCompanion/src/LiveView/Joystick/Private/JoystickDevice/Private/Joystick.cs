/*
 * Watches a joystick through the module wrapper on a single scheduler thread. While monitoring is
 * on, it checks the device every five seconds and reactivates it when it is not active, giving up
 * after a fixed number of attempts. Raw moves have their Y axis inverted and are filtered, so an
 * event is raised only when some axis moves further than a brand-dependent threshold from the last
 * reported position. Button presses go straight through to the wrapper's subscribers.
 * StartMonitoring must run before StopMonitoring, because it creates the cancellation source.
 */
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Joystick.Private.JoystickDevice.Private
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "It is not vital to dispose CancellationTokenSource.")]
    [SingleInstance]
    // ReSharper disable once ClassTooBig
    internal class Joystick : IJoystick
    {
        /// <summary>
        /// Generic devices need a larger change than the branded joystick before a move is
        /// reported.
        /// </summary>
        private const int GenericThreshold = 10;
        private const int TelvonexThreshold = 5;
        /// <summary>
        /// timesPolled is compared with &gt; before incrementing, so up to 721 reactivations run.
        /// At five seconds each, that is roughly an hour of retries.
        /// </summary>
        private const int MaximumNumberOfPolling = 720;
        /// <summary>
        /// Shared by every instance. The monitor loop resumes here after each await, because await
        /// captures the current task scheduler.
        /// </summary>
        private static readonly StaTaskScheduler StaTaskScheduler = new StaTaskScheduler(1);
        private readonly IJoystickModuleWrapper joystickModuleWrapper;
        private bool isStarted;
        private JoystickMoveEventArgs currentJoystickMove;
        private CancellationTokenSource stopMonitoringTokenSource;
        private int timesPolled;
        private static readonly TimeSpan JoystickActivationRecheckDelay = TimeSpan.FromSeconds(5);

        public Joystick(IJoystickModuleWrapper joystickModuleWrapper)
        {
            this.joystickModuleWrapper = joystickModuleWrapper;
        }

        public event EventHandler<JoystickMoveEventArgs> JoystickMove;
        public event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        private int Threshold
        {
            get
            {
                return joystickModuleWrapper.IsTelvonexJoystick ? TelvonexThreshold : GenericThreshold;
            }
        }

        public void StartMonitoring()
        {
            Asserter.Requires(!this.isStarted);
            this.isStarted = true;
            this.stopMonitoringTokenSource = new CancellationTokenSource();
            this.timesPolled = 0;

            // StartNew with an async delegate returns a nested task; Unwrap exposes the inner
            // loop's task so its faults are observed.
            Task.Factory.StartNew(MonitorJoystickAsync, this.stopMonitoringTokenSource.Token, TaskCreationOptions.None, StaTaskScheduler).Unwrap().FailOnFaulted();
        }
        
        public void StopMonitoring()
        {
            // Cancelling the source ends the pending delay, so the loop exits without waiting out
            // the five seconds.
            this.isStarted = false;
            this.stopMonitoringTokenSource.Cancel();
        }

        private async Task MonitorJoystickAsync()
        {
            try
            {
                joystickModuleWrapper.JoystickMove += JoystickDeviceMove;
                // The handlers subscribed to this class's event at this moment are attached
                // directly to the wrapper, so button presses skip the threshold filter.
                joystickModuleWrapper.JoystickButtonDown += JoystickButtonDown;

                while (this.isStarted)
                {
                    if (!joystickModuleWrapper.IsActivated)
                    {
                        if (timesPolled > MaximumNumberOfPolling)
                        {
                            Log.Info("Stopped polling");
                            break;
                        }

                        // The reference position is reset to rest, so the first move after
                        // reactivation is compared against zero.
                        this.currentJoystickMove = new JoystickMoveEventArgs(0, 0, 0);
                        joystickModuleWrapper.DeactivateJoystick();
                        joystickModuleWrapper.ActivateJoystick();
                        timesPolled++;
                    }

                    await Task.Delay(JoystickActivationRecheckDelay, this.stopMonitoringTokenSource.Token);
                }

                // Reached when the flag is cleared between delays or the poll limit is hit.
                joystickModuleWrapper.DeactivateJoystick();
            }
            catch (JoystickException joystickException)
            {
                Log.Error("Unable to monitor joystick {0}", joystickException);
            }
            catch (OperationCanceledException)
            {
                Log.Info("Stopped monitoring");
            }
            finally
            {
                joystickModuleWrapper.JoystickMove -= JoystickDeviceMove;
                joystickModuleWrapper.JoystickButtonDown -= JoystickButtonDown;
            }
        }

        private void JoystickDeviceMove(object sender, JoystickMoveEventArgs joystickMoveEventArgs)
        {
            var withinThresholdOfXAxis = MovementIsWithinThreshold(joystickMoveEventArgs.X, this.currentJoystickMove.X);
            // The incoming Y is inverted before comparison, because the stored position already
            // holds the inverted value.
            var withinThresholdOfYAxis = MovementIsWithinThreshold(InvertAxis(joystickMoveEventArgs.Y), this.currentJoystickMove.Y);
            var withinThresholdOfZAxis = MovementIsWithinThreshold(joystickMoveEventArgs.Z, this.currentJoystickMove.Z);

            // Example with threshold 10: the stored position is (0, 0, 0) and the raw input is (8,
            // -5, 3). The inverted Y is 5, so every axis is within 10 and nothing is raised. A raw
            // X of 12 would raise an event.
            if (withinThresholdOfXAxis && withinThresholdOfYAxis && withinThresholdOfZAxis)
            {
                return;
            }

            this.currentJoystickMove = new JoystickMoveEventArgs(joystickMoveEventArgs.X, InvertAxis(joystickMoveEventArgs.Y), joystickMoveEventArgs.Z);
            JoystickMove(sender, this.currentJoystickMove);
        }

        private static int InvertAxis(int axisValue)
        {
            return axisValue * -1;
        }

        private bool MovementIsWithinThreshold(int value, int oldValue)
        {
            return Math.Abs(value - oldValue) <= this.Threshold;
        }
    }
}
