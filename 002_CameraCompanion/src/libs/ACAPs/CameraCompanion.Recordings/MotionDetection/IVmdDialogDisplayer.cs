/*
 * Public entry point that shows a camera's VMD configuration dialog, given a host view model.
 */
using System.Threading.Tasks;

using Telvonex.UI.Mvvm;

using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.MotionDetection;

public interface IVmdDialogDisplayer
{
    Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel);
}
