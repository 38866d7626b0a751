/*
 * Contract for one row of installation progress: its text, step status and installation status,
 * plus firmware download sizes in megabytes and a command to skip that download.
 */
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.Finish
{
    public interface IProgressStep : Telvonex.UI.Mvvm.IViewModelBase
    {
        ICommand SkipDownloadCommand { get; }
        string ProgressText { get; }
        ProgressStepStatus Status { get; set; }
        CameraCompanion.SetupWizard.InstallCameras.InstallationStatus InstallationStatus { get; }
        double TotalMegabytes { get; set; }
        Visibility FirmwareDownloadVisibility { get; }
        /// <summary>
        /// Both size values are settable, so download progress can be pushed into the step from
        /// outside.
        /// </summary>
        double DownloadedMegabytes { get; set; }
    }

    /// <summary>
    /// Values count up from zero in declaration order, so an unset status reads as NotStarted.
    /// </summary>
    public enum ProgressStepStatus
    {
        NotStarted,
        Skipped,
        Ongoing,
        Done
    }
}
