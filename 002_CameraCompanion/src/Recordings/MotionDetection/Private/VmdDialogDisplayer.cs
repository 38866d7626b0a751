/*
 * Asks the camera which kind of motion detection recording it uses and opens the matching
 * configuration dialog through the VMD dialog service. The public method reads the recording type
 * while a progress dialog is shown, then the private method picks one of three service calls from
 * that type. VapixException and CameraRemovedException, whether from the type lookup or from the
 * chosen dialog, are logged as warnings and not rethrown. Any other exception reaches the caller.
 */
using System.Threading.Tasks;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using Telvonex.Vapix;
using Telvonex.Core.Logging;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    /// <summary>
    /// Displays the configuration dialog for a camera.
    /// </summary>
    internal class VmdDialogDisplayer : IVmdDialogDisplayer
    {
        private readonly IVmdDialogDisplayerService vmdDialogDisplayerService;
        private readonly IMotionRecordingTypeService motionRecordingTypeService;
        private readonly IProgressService progressService;

        /// <summary>
        /// Constructs a configuration dialog displayer.
        /// </summary>
        public VmdDialogDisplayer(IVmdDialogDisplayerService vmdDialogDisplayerService, IMotionRecordingTypeService motionRecordingTypeService, IProgressService progressService)
        {
            this.vmdDialogDisplayerService = vmdDialogDisplayerService;
            this.motionRecordingTypeService = motionRecordingTypeService;
            this.progressService = progressService;
        }

        /// <summary>
        /// Displays a configuration dialog for the camera.
        /// </summary>
        public async Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));

            try
            {
                // The lookup task is started first and then handed, already running, to the
                // progress service. Awaiting the progress dialog yields the lookup's
                // RecordingType.
                var getMotionRecordingType = motionRecordingTypeService.GetVideoMotionRecordingTypeAsync(camera, System.Threading.CancellationToken.None);
                var recordingType = await progressService.ShowProgressDialogAsync(hostViewModel, getMotionRecordingType, Resources.MotionProfileDialog_Title, Resources.RetrievingConfiguration, Resources.CouldNotGetCameraConfiguration);
                // Reached only when the lookup completed; a failed lookup jumps straight to the
                // catch blocks below, so no dialog opens.
                await DisplayVmdConfigurationAsync(camera, hostViewModel, recordingType);
            }
            catch (VapixException ex)
            {
                // Logging ends the method normally, so the caller cannot tell a failure from a
                // cancelled dialog.
                Log.Warn("Failed to get current motion recording type from camera {0}, {1}", camera, ex);
            }
            catch (CameraRemovedException ex)
            {
                Log.Warn("Failed to get current motion recording type from camera {0}, {1}", camera, ex);
            }
        }

        private async Task DisplayVmdConfigurationAsync(Camera camera, IViewModelBase hostViewModel, RecordingType recordingType)
        {
            // PirMotion shares the regular video motion dialog with VideoMotion. Any other
            // recording type matches no branch, and the method returns without showing anything.
            if (recordingType == RecordingType.Vmd3)
            {
                await vmdDialogDisplayerService.DisplayVmd3ConfigurationDialogAsync(camera, hostViewModel);
            }
            else if (recordingType == RecordingType.Vmd2)
            {
                await vmdDialogDisplayerService.DisplayVmd2ConfigurationDialogAsync(camera, hostViewModel);
            }
            else if (recordingType == RecordingType.VideoMotion || recordingType == RecordingType.PirMotion)
            {
                await vmdDialogDisplayerService.DisplayVmdConfigurationDialogAsync(camera, hostViewModel);
            }
        }
    }
}
