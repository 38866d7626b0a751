/*
 * Edits the motion detection setup of a camera for three detector generations: regular VMD, VMD 2
 * and VMD 3. Each public method follows the same path. It starts reading the current
 * configuration, shows a "retrieving" progress dialog over that read, builds a VmdDialog view
 * model through the injected factory, and shows the dialog modally. Only when the dialog returns
 * true does it write the edited configuration back under an "updating" progress dialog. Regular
 * VMD is addressed by the Camera itself, VMD 2 by a VapixDevice, and VMD 3 by a VapixCamera built
 * from refreshed device parameters. A VapixException during a read or a write is logged as a
 * warning and ends the flow without rethrowing.
 */
using System.Threading.Tasks;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Progress;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using Telvonex.Vapix;
using System.Threading;
using System;
using Telvonex.Core.Logging;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    /// <summary>
    /// Displays the configuration view for vmd and vmd2/vmd3.
    /// Vmd1 can be used for regular video motion detection as well as PIR motion detection.
    /// </summary>
    internal class VmdDialogDisplayerService : IVmdDialogDisplayerService
    {
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IDeviceParametersCache parametersCache;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly IVmd2ConfigurationService vmd2ConfigurationService;
        private readonly IVmd3ConfigurationService vmd3ConfigurationService;
        private readonly Func<VmdDialogViewModelParameters, IVmdDialogViewModel> vmdDialogViewModelProvider;
        /// <summary>
        /// Every configuration read and write in this class is passed this token, so none of these
        /// operations can be cancelled from here.
        /// </summary>
        private readonly CancellationToken noCt = CancellationToken.None;

        public VmdDialogDisplayerService(
            IViewService viewService,
            IProgressService progressService,
            IDeviceParametersCache parametersCache,
            IMotionDetectionService motionDetectionService,
            IVmd2ConfigurationService vmd2ConfigurationService,
            IVmd3ConfigurationService vmd3ConfigurationService,
            Func<VmdDialogViewModelParameters, IVmdDialogViewModel> vmdDialogViewModelProvider)
        {
            this.viewService = viewService;
            this.progressService = progressService;
            this.parametersCache = parametersCache;
            this.motionDetectionService = motionDetectionService;
            this.vmd2ConfigurationService = vmd2ConfigurationService;
            this.vmd3ConfigurationService = vmd3ConfigurationService;
            this.vmdDialogViewModelProvider = vmdDialogViewModelProvider;
        }

        /// <summary>
        /// Displays a dialog for configuring a regular video motion detector.
        /// </summary>
        public async Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));
            
            Log.Info("ControlEvent - Display configuration dialog for regular video motion detection.");
            
            // The read is started before its progress dialog opens; the dialog only awaits the
            // running task.
            var vmdConfigurationTask = motionDetectionService.GetVmdConfigurationAsync(camera, noCt);
            Vmd1Configuration configuration;
            try
            {
                configuration = await ShowRetrieveProgressDialogAsync(hostViewModel, vmdConfigurationTask);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get motion detection configuration from camera {0}, {1}", camera, ex);
                // Returning here means no dialog opens when the current configuration could not be
                // read.
                return;
            }
            Log.Info("Opening video motion configuration dialog.");
            
            var parameter = new VmdDialogViewModelParameters(camera, configuration);
            var viewModel = vmdDialogViewModelProvider(parameter);
            // ShowDialog returns a nullable bool. Only an explicit true writes the edits back;
            // false or null discards them.
            if (viewService.ShowDialog<VmdDialog>(hostViewModel, viewModel) == true)
            {
                // The cast expects the view model to hand back the Vmd1Configuration type it was
                // given. Any other runtime type throws InvalidCastException.
                await SetVmdConfigurationAsync((Vmd1Configuration)viewModel.VmdConfiguration, camera, hostViewModel);
            }
        }

        /// <summary>
        /// Displays a dialog for configuring an advanced video motion detector.
        /// The configuration dialog will give the user the possibility to lets say draw include and exclude windows.
        /// </summary>
        public async Task DisplayVmd2ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));

            Log.Info("ControlEvent - Display configuration dialog for VMD 2");
            
            // The same device value is used for both the read and the later write, so both calls
            // address one device.
            VapixDevice device = camera.ToVapixDevice();
            var vmd2ConfigurationTask = vmd2ConfigurationService.GetConfigurationAsync(device, noCt);
            Vmd2Configuration configuration;
            try
            {
                configuration = await ShowRetrieveProgressDialogAsync(hostViewModel, vmd2ConfigurationTask);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get VMD 2 configuration from camera {0}, {1}", camera, ex);
                return;
            }

            var parameter = new VmdDialogViewModelParameters(camera, configuration);
            var viewModel = vmdDialogViewModelProvider(parameter);

            if (viewService.ShowDialog<VmdDialog>(hostViewModel, viewModel) == true)
            {
                await SetVmd2ConfigurationAsync((Vmd2Configuration)viewModel.VmdConfiguration, device, hostViewModel);
            }
        }

        /// <summary>
        /// Display a configuration dialog for the VMD 3 application.
        /// </summary>
        /// <param name="camera">An instance of the VMD 3 capable camera.</param>
        /// <param name="hostViewModel">The current host view model</param>
        /// <returns>A task indicating asynchronous operation.</returns>
        public async Task DisplayVmd3ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));

            Log.Info("ControlEvent - Display configuration dialog for VMD 3");
            
            // The whole helper runs under one progress dialog: the parameter refresh and the
            // configuration read. Only a VapixException is caught below; any other failure in the
            // helper propagates.
            var vmd3DataTask = GetVmd3ConfigurationAsync(camera);
            Vmd3Data data;
            try
            {
                data = await ShowRetrieveProgressDialogAsync(hostViewModel, vmd3DataTask);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get VMD 3 configuration from camera {0}, {1}", camera, ex);
                return;
            }

            var parameter = new VmdDialogViewModelParameters(camera, data.Configuration);
            var viewModel = vmdDialogViewModelProvider(parameter);
            if (viewService.ShowDialog<VmdDialog>(hostViewModel, viewModel) == true)
            {
                // The write uses the VapixCamera built during retrieval, so it carries the same
                // multiple-port and multiple-view flags as the read.
                await SetVmd3ConfigurationAsync((Vmd3Configuration)viewModel.VmdConfiguration, data.Camera, hostViewModel);
            }
        }

        /// <summary>
        /// Refreshes the cached device parameters first, because the VapixCamera needs to know
        /// whether the device has multiple ports or views. It then reads the VMD 3 configuration
        /// for that camera and pairs the two, so the later update can reuse the camera.
        /// </summary>
        private async Task<Vmd3Data> GetVmd3ConfigurationAsync(Camera camera)
        {
            var parameters = await parametersCache.GetRefreshedParametersAsync(camera.Id, CancellationToken.None);
            VapixCamera vapixCamera = camera.ToVapixCamera(parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice);
            Vmd3Configuration configuration = await vmd3ConfigurationService.GetConfigurationAsync(vapixCamera, noCt);
            return new Vmd3Data(vapixCamera, configuration);
        }

        /// <summary>
        /// Each Set method starts its write and then awaits it through the update progress dialog.
        /// A VapixException is only logged, and the method then completes normally.
        /// </summary>
        private async Task SetVmdConfigurationAsync(Vmd1Configuration vmd1Configuration, Camera camera, IViewModelBase hostViewModel)
        {
            var updateTask = motionDetectionService.SetVmdConfigurationAsync(camera, vmd1Configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, updateTask);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to update video motion configuration on camera {0}, {1}", camera, ex);
            }
        }

        private async Task SetVmd2ConfigurationAsync(Vmd2Configuration configuration, VapixDevice device, IViewModelBase hostViewModel)
        {
            var updateTask = vmd2ConfigurationService.UpdateConfigurationAsync(device, configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, updateTask);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to update VMD 2 configuration on camera {0}, {1}", device, ex);
            }
        }

        private async Task SetVmd3ConfigurationAsync(Vmd3Configuration configuration, VapixCamera camera, IViewModelBase hostViewModel)
        {
            var updateTask = vmd3ConfigurationService.UpdateConfigurationAsync(camera, configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, updateTask);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to update VMD 3 configuration on camera {0}, {1}", camera, ex);
            }
        }

        /// <summary>
        /// Shared by the three read paths. It passes the motion profile title, the retrieving text
        /// and the could-not-get text, and it yields the task's result. VmdDialogDisplayer uses the
        /// same three texts for its type lookup.
        /// </summary>
        private Task<T> ShowRetrieveProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> retrieveTask)
        {
            return progressService.ShowProgressDialogAsync(hostViewModel, retrieveTask, Resources.MotionProfileDialog_Title, Resources.RetrievingConfiguration, Resources.CouldNotGetCameraConfiguration);
        }

        /// <summary>
        /// Counterpart for the writes, which return no value. It passes the updating text and the
        /// could-not-update text under the same title.
        /// </summary>
        private Task ShowUpdateProgressDialogAsync(IViewModelBase hostViewModel, Task updateTask)
        {
            return progressService.ShowProgressDialogAsync(hostViewModel, updateTask, Resources.MotionProfileDialog_Title, Resources.UpdatingCameraConfiguration, Resources.CouldNotUpdateCameraConfiguration);
        }
    }
}
