/*
 * Builds the three PTZ commands for one camera. Each command converts its parameter to the
 * service's argument (a direction, a step count or a point), builds a PtzDevice from the camera
 * and the current VideoSourceIndex, and runs the call through SendAsync, which logs it first. The
 * commands can execute only while their support flags, set from outside, are true. Vapix errors
 * from the camera are logged and swallowed, so a failed move raises nothing to the command.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.MechanicalPtz;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;
using Telvonex.Vapix.Ptz;

namespace CameraCompanion.Components.LiveView.Ptz
{
    /// <summary>
    /// Moves the PTZ head of one camera's video source: the commands run only while it pans and tilts (zooms).
    /// </summary>
    internal class MechanicalPtzCommands : IMechanicalPtzCommands
    {
        private readonly Camera camera;
        private readonly IPtzService ptzService;

        public MechanicalPtzCommands(Camera camera, IPtzService ptzService)
        {
            this.camera = camera;
            this.ptzService = ptzService;
            // This starts at the camera's source but can be changed later. Device reads it on
            // every command, so a change takes effect on the next move.
            VideoSourceIndex = camera.VideoSourceIndex;

            PanTiltCommand = new RelayCommandAsync(direction => SendAsync("move", () => ptzService.MoveAsync(Device, (PtzDirection)direction)), () => HasPtzSupport);
            // Convert.ToInt32 with the invariant culture accepts a boxed int as well as a numeric
            // string such as "-1", for example one given in XAML.
            ZoomCommand = new RelayCommandAsync(steps => SendAsync("zoom", () => ptzService.RelativeZoomAsync(Device, Convert.ToInt32(steps, CultureInfo.InvariantCulture))), () => HasZoomSupport);
            CenterOnPointCommand = new RelayCommandAsync(CenterOnPointAsync, () => HasPtzSupport);
        }

        public bool HasPtzSupport { get; set; }

        public bool HasZoomSupport { get; set; }

        public int VideoSourceIndex { get; set; }

        public ICommand CenterOnPointCommand { get; private set; }

        public ICommand ZoomCommand { get; private set; }

        public ICommand PanTiltCommand { get; private set; }

        /// <summary>
        /// A new device is built on every call, so each move carries the current VideoSourceIndex.
        /// </summary>
        private PtzDevice Device
        {
            get { return new PtzDevice(camera.Id, camera.Address, camera.Port, camera.Credentials, VideoSourceIndex); }
        }

        private Task CenterOnPointAsync(object parameter)
        {
            // The parameter must be a Point. Anything else throws an InvalidCastException here,
            // before SendAsync, so it is not handled as a Vapix error.
            var point = (System.Windows.Point)parameter;
            return SendAsync("center", () => ptzService.CenterOnPointAsync(Device, point.X, point.Y));
        }

        private async Task SendAsync(string what, Func<Task> send)
        {
            Log.Info("ControlEvent - PTZ {0}", what);
            try
            {
                // Exceptions other than VapixException pass through to the command.
                await send();
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Unable to send PTZ {0} to {1}: {2}", what, camera, vapixException);
            }
        }
    }
}
