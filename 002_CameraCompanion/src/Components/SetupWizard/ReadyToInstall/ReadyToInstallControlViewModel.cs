/*
 * Shows the wizard's final summary. ApplyConfigurationResult stores the result and rebuilds the
 * camera table through the injected provider. Every text and visibility property reads from that
 * stored result, which is set nowhere else. The read-more command is enabled only while the
 * storage note is shown, and this page adds nothing in AppendConfigurationResult.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix.Disks;
using Common.Help;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    public class ReadyToInstallControlViewModel : WizardPageViewModelBase, IReadyToInstallControlViewModel
    {
        private readonly ICommandManagerService commandManagerService;
        private readonly IHelpService helpService;
        private readonly Func<WizardCamera, CameraViewModel> cameraViewModelProvider;
        /// <summary>
        /// This is assigned only in ApplyConfigurationResult and backs every summary property
        /// below.
        /// </summary>
        private ConfigurationResult storedConfiguration;

        public ReadyToInstallControlViewModel(Func<WizardCamera, CameraViewModel> cameraViewModelProvider, ICommandManagerService commandManagerService, IHelpService helpService)
        {
            this.cameraViewModelProvider = cameraViewModelProvider;
            this.commandManagerService = commandManagerService;
            this.helpService = helpService;

            CameraTableCameras = new ObservableCollection<CameraViewModel>();

            // CanExecute follows StorageTextVisibility and is re-queried when
            // ApplyConfigurationResult calls InvalidateRequerySuggested.
            ReadMoreCommand = new RelayCommand(ReadMore, () => StorageTextVisibility == Visibility.Visible);
        }

        public string SiteName
        {
            get { return storedConfiguration.SiteName; }
        }

        public string PasswordProtectionText
        {
            // Using the default password is reported as no password protection.
            get { return storedConfiguration.IsDefaultPasswordUsed ? Properties.Resources.ReadyToInstall_No : Properties.Resources.ReadyToInstall_Yes; }
        }

        public Visibility SiteTextVisibility
        {
            get { return string.IsNullOrWhiteSpace(storedConfiguration.SiteName) ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility NoCamerasTextVisibility
        {
            get { return storedConfiguration.HasCameras ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility CameraTextVisibility
        {
            get { return storedConfiguration.HasCameras ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility StorageTextVisibility
        {
            get
            {
                // The storage note appears if any added camera has a removed or changed disk, or
                // if any camera uses a share.
                return storedConfiguration.HasAnyCameraWithDiskStatus(DiskConnectionStatus.Removed) ||
                       storedConfiguration.HasAnyCameraWithDiskStatus(DiskConnectionStatus.Change) ||
                       storedConfiguration.HasAnyCameraWithShare
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        public bool IsWarningColumnVisible
        {
            // This is computed on each read. It is refreshed only by the
            // NotifyAllPropertiesChanged call after the table is rebuilt, not by collection
            // changes.
            get { return CameraTableCameras.Any(c => c.WarningVisibility == Visibility.Visible); }
        }

        public override HelpId HelpId
        {
            get { return HelpId.ReadyToInstallPage; }
        }

        public ObservableCollection<CameraViewModel> CameraTableCameras
        {
            get { return Get<ObservableCollection<CameraViewModel>>(); }
            private set { Set(value); }
        }

        public ICommand ReadMoreCommand
        {
            get { return Get<ICommand>(); }
            set { Set(value); }
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
            storedConfiguration = configurationResult;
            // Clearing first keeps repeated visits to the page from duplicating rows.
            CameraTableCameras.Clear();

            foreach (WizardCamera camera in configurationResult.AddedCameras)
            {
                CameraTableCameras.Add(cameraViewModelProvider(camera));
            }

            NotifyAllPropertiesChanged();
            // Without this requery, ReadMoreCommand's enabled state could lag behind the new
            // storage visibility.
            commandManagerService.InvalidateRequerySuggested();
        }

        /// <summary>
        /// This page only displays the result and contributes nothing to it.
        /// </summary>
        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        private void ReadMore()
        {
            helpService.ShowHelp(this, HelpId.StorageEstimate);
        }
    }
}
