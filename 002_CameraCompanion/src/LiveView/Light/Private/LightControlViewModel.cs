namespace CameraCompanion.LiveView.Light.Private
{
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Telvonex.UI.Mvvm;
    using Cameras;
    using global::Common.Settings;

    /// <summary>
    ///     A view model to control the light.
    /// </summary>
    internal class LightControlViewModel : ViewModelBase, ILightControlViewModel
    {
        private readonly ILightControlService lightControlService;
        private readonly int lightLevel;
        private Camera camera;
        private bool hasLight;

        /// <summary>
        ///     Creates a new instance of the <see cref="LightControlViewModel" /> class.
        /// </summary>
        /// <param name="lightControlService">The light control service.</param>
        /// <param name="lightLevelSetting">The light level.</param>
        public LightControlViewModel(ILightControlService lightControlService, ILightLevelSetting lightLevelSetting)
        {
            this.lightControlService = lightControlService;
            // The level is read once at construction, so later changes to the setting do not reach
            // this instance.
            this.lightLevel = lightLevelSetting.Value;
            this.ToggleLedLampCommand = new RelayCommandAsync(this.ToggleLedLampAsync);
        }

        /// <summary>
        ///     Gets the visibility of the Led Lamp menu item (visible) when hasLight is true for this camera, or (collapsed) when
        ///     false. Will never return <see cref="System.Windows.Visibility.Hidden" />.
        /// </summary>
        public Visibility LedLampMenuItemVisibility
        {
            get
            {
                // A null camera always collapses the menu item, even if hasLight still holds a
                // value from an earlier camera.
                return this.camera == null || !this.hasLight ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the light is on (true) or not (false).
        /// </summary>
        public bool IsLightOn
        {
            get
            {
                return this.Get<bool>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        ///     Gets the toggle light command.
        /// </summary>
        public RelayCommandAsync ToggleLedLampCommand { get; }

        /// <summary>
        ///     Updates the camera.
        /// </summary>
        /// <param name="updatedCamera">The updated camera.</param>
        /// <returns>A task for updating the camera.</returns>
        public async Task UpdateCameraAsync(Camera updatedCamera)
        {
            // The field is stored before the null check, so a null camera still changes
            // LedLampMenuItemVisibility to Collapsed.
            this.camera = updatedCamera;

            try
            {
                // This snapshot keeps both queries on the same camera even if UpdateCameraAsync
                // runs again during an await.
                Camera localCamera = this.camera;
                if (localCamera == null)
                {
                    return;
                }

                this.hasLight = await this.lightControlService.GetLightExistsAsync(localCamera);
                // Visibility is published before the on/off query, so the menu item appears
                // without waiting for the second request.
                this.NotifyAllPropertiesChanged();

                // The on/off state is queried only when a light exists. Otherwise IsLightOn keeps
                // its previous value.
                if (this.hasLight)
                {
                    this.IsLightOn = await this.lightControlService.IsLightOnAsync(
                                localCamera,
                                CancellationToken.None);
                }
            }
            catch (Telvonex.Vapix.VapixException ex)
            {
                Telvonex.Core.Logging.Log.Info("Unable to get whether light exists: {0}", ex.GetType());
            }
        }

        private async Task ToggleLedLampAsync()
        {
            Telvonex.Core.Logging.Log.Info("ControlEvent - Toggle Led Lamp");

            // The snapshot keeps the device call on one camera even if the camera changes during
            // the await.
            Camera localCamera = this.camera;
            if (localCamera == null)
            {
                return;
            }

            try
            {
                if (this.IsLightOn)
                {
                    await this.lightControlService.TurnLightOffAsync(localCamera, CancellationToken.None);
                }
                else
                {
                    await this.lightControlService.TurnLightOnAsync(
                        localCamera,
                        this.lightLevel,
                        CancellationToken.None);
                }

                // The state flips only after the device call completes, so after a VapixException
                // IsLightOn still matches the last successful toggle.
                this.IsLightOn = !this.IsLightOn;
                Telvonex.Core.Logging.Log.Info("Light has been set to {0}", this.IsLightOn);
            }
            catch (Telvonex.Vapix.VapixException ex)
            {
                Telvonex.Core.Logging.Log.Warn("Unable to toggle light: {0}", ex);
            }
        }
    }
}
