/*
 * View model for one step in the setup's finishing progress list. It is built from a
 * ProgressStepParameters bundle, starts as NotStarted, and exposes a status and firmware download
 * megabyte counts for binding. Setting either megabyte count raises change notifications for every
 * property, so the derived download visibility refreshes too.
 */
using System.Windows;
using System.Windows.Input;
using CameraCompanion.SetupWizard.InstallCameras;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.SetupWizard.Finish
{
    public class ProgressStep : ViewModelBase, IProgressStep
    {
        public ProgressStep(ProgressStepParameters parameters)
        {
            SkipDownloadCommand = parameters.SkipDownloadCommand;
            ProgressText = parameters.ProgressText;
            Status = ProgressStepStatus.NotStarted;
            InstallationStatus = parameters.Id;
        }
        
        public ICommand SkipDownloadCommand { get; private set; }

        public string ProgressText { get; private set; }

        public ProgressStepStatus Status
        {
            get { return Get<ProgressStepStatus>(); }
            set { Set(value); }
        }

        public InstallationStatus InstallationStatus { get; private set; }

        public double TotalMegabytes
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                // Every property is notified, not just this one, because
                // FirmwareDownloadVisibility depends on both counts and has no setter of its own
                // to raise a change.
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility FirmwareDownloadVisibility
        {
            get
            {
                // The download area appears once either count is positive. For example, 0 total
                // and 0 downloaded collapses it, while 0 total and 3.5 downloaded shows it.
                if (TotalMegabytes > 0 || DownloadedMegabytes > 0)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public double DownloadedMegabytes
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }
    }

    public class ProgressStepParameters
    {
        public ProgressStepParameters(string progressText, InstallationStatus id, RelayCommand skipDownloadCommand)
        {
            SkipDownloadCommand = skipDownloadCommand;
            ProgressText = progressText;
            Id = id;
        }
        
        public string ProgressText { get; private set; }

        public InstallationStatus Id { get; private set; }

        public RelayCommand SkipDownloadCommand { get; private set; }
    }
}
