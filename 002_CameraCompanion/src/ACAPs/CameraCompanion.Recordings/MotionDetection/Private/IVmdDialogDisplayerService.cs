/*
 * Offers one async method each for VMD, VMD2 and VMD3 to show a configuration dialog; each takes
 * the camera and a host view model and returns a Task to await.
 */
using System.Threading.Tasks;

using Telvonex.UI.Mvvm;

using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.MotionDetection.Private;

internal interface IVmdDialogDisplayerService
{
    Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);
    Task DisplayVmd2ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);
    Task DisplayVmd3ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);
}
