/*
 * Lists the newly added cameras whose tilt orientation is unset, collects a choice for each and
 * writes those choices back into the configuration result. ApplyConfigurationResult starts a load
 * without awaiting it. The load drops cameras added from other sites and asks the service for
 * unset devices. If none remain, it skips the page through the navigate-next action; otherwise it
 * fills Devices. A non-empty Devices list is reused on re-entry, and going back clears it so the
 * next visit reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Logging;
using Common.Help;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.TiltOrientationSelection.Private;

namespace CameraCompanion.Components.SetupWizard.TiltOrientationSelection
{
    internal class TiltOrientationControlViewModel : WizardPageViewModelBase, ITiltOrientationControlViewModel
    {
        private readonly Action navigateToNextPageAction;
        private readonly Func<TiltOrientationDevice, IDeviceTiltOrientationViewModel> deviceViewModelProvider;
        private readonly ITiltOrientationService tiltOrientationService;
        /// <summary>
        /// Cleared at the start of each load and set only when Devices holds the page's devices,
        /// whether loaded now or kept from before; it gates CanNavigateToNext.
        /// </summary>
        private bool hasAppliedConfiguration;
        /// <summary>
        /// Replaced on each fresh load; OnUnloaded cancels it so a pending GetUnsetDevicesAsync
        /// call stops.
        /// </summary>
        private CancellationTokenSource cts;

        public TiltOrientationControlViewModel(Action navigateToNextPageAction,
            Func<TiltOrientationDevice, IDeviceTiltOrientationViewModel> deviceViewModelProvider,
            ITiltOrientationService tiltOrientationService)
        {
            this.navigateToNextPageAction = navigateToNextPageAction;
            this.deviceViewModelProvider = deviceViewModelProvider;
            this.tiltOrientationService = tiltOrientationService;

            Devices = new ObservableCollection<IDeviceTiltOrientationViewModel>();
        }

        public override HelpId HelpId => HelpId.TiltOrientationPage;

        public Visibility ProgressVisibility
        {
            get { return Get<Visibility>(); }
            set
            {
                Set(value);
                // Raising change notifications for every property also refreshes
                // DeviceListVisibility, which is derived from this value.
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility DeviceListVisibility => ProgressVisibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;

        public ObservableCollection<IDeviceTiltOrientationViewModel> Devices { get; private set; }

        public override bool IsSkipped { get; protected set; }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
            // The task is not awaited, so this returns before Devices has been filled.
            ApplyConfigurationResultAsync(configurationResult).FailOnFaulted();
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            foreach (var addedCamera in configurationResult.AddedCameras)
            {
                // Matched by serial number; cameras without a matching device view model keep
                // their current TiltOrientation.
                var deviceViewModel = Devices.FirstOrDefault(d => d.TiltOrientationDevice.SerialNumber == addedCamera.SerialNumber);
                if (deviceViewModel != null)
                {
                    addedCamera.TiltOrientation = deviceViewModel.TiltOrientation;
                }
            }
        }

        private async Task ApplyConfigurationResultAsync(ConfigurationResult configurationResult)
        {
            hasAppliedConfiguration = false;

            // A non-empty list means an earlier load was not cleared by going back, so the user's
            // existing choices are kept.
            if (Devices.Any())
            {
                hasAppliedConfiguration = true;
                return;
            }

            IsSkipped = false;

            cts = new CancellationTokenSource();
            var token = cts.Token;

            ProgressVisibility = Visibility.Visible;

            IEnumerable<TiltOrientationDevice> tiltOrientationDevices;
            List<WizardCamera> wizardCameras;
            try
            {
                wizardCameras = configurationResult.AddedCameras.Where(c => !c.IsAddedFromOtherSite).ToList();

                if (!wizardCameras.Any())
                {
                    Log.Info("No devices to configure");
                    IsSkipped = true;
                    navigateToNextPageAction();
                    return;
                }
                
                tiltOrientationDevices = await tiltOrientationService.GetUnsetDevicesAsync(wizardCameras, token);
            }
            catch (OperationCanceledException)
            {
                Log.Info("Page canceled");
                return;
            }

            if (!tiltOrientationDevices.Any())
            {
                Log.Info("No devices has unset tilt orientation");
                IsSkipped = true;
                navigateToNextPageAction();
                return;
            }

            foreach (var tiltOrientationDevice in tiltOrientationDevices)
            {
                var deviceViewModel = deviceViewModelProvider(tiltOrientationDevice);
                Devices.Add(deviceViewModel);
            }

            hasAppliedConfiguration = true;
            ProgressVisibility = Visibility.Hidden;
        }

        public override void OnUnloaded()
        {
            cts.Cancel();
        }

        public override bool OnNavigatingToPrevious()
        {
            Devices.Clear();
            return base.OnNavigatingToPrevious();
        }

        /// <summary>
        /// Next is allowed only after a load has finished and every listed device has a choice
        /// other than NotApplicable.
        /// </summary>
        public override bool CanNavigateToNext => hasAppliedConfiguration && Devices.All(d => d.TiltOrientation != Telvonex.Dewarp.TiltOrientation.NotApplicable);
    }
}
