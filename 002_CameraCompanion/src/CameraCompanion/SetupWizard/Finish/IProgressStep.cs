/*
 * Describes one row of installation progress: its text, a settable step status and the latest
 * InstallationStatus. It also holds firmware download counters in megabytes, a visibility for the
 * download part and a command to skip the download.
 */
namespace CameraCompanion.SetupWizard.Finish
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.UI.Mvvm;
    
    using InstallCameras;

    internal interface IProgressStep : IViewModelBase, INotifyPropertyChanged
    {
        ICommand SkipDownloadCommand { get; }
        string ProgressText { get; }
        ProgressStepStatus Status { get; set; }
        InstallationStatus InstallationStatus { get; }
        double TotalMegabytes { get; set; }
        Visibility FirmwareDownloadVisibility { get; }
        double DownloadedMegabytes { get; set; }
    }

    internal enum ProgressStepStatus
    {
        NotStarted,
        Skipped,
        Ongoing,
        Done
    }
}
