/*
 * Holds the four configuration pages and the page now shown, starting on camera settings. Setting
 * CurrentConfigurationItem logs the change and saves the page being left, which NavigateToPrevious
 * restores; HelpId follows the current page.
 */
namespace CameraCompanion.Configuration.Private
{
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.ApplicationWindow.Workspace;
    using CameraCompanion.Components.Configuration;
    using CameraCompanion.Components.Configuration.Cameras;
    using CameraCompanion.Components.Configuration.Customize;
    using CameraCompanion.Components.Configuration.InternetAccess;
    using CameraCompanion.Components.Configuration.Sites;
    using global::Common.Help;

    using System.Collections.ObjectModel;

    [SingleInstance]
    internal class ConfigurationControlViewModel : ViewModelBase, IConfigurationControlViewModel
    {
        /// <summary>
        /// Only one step of history: each assignment to CurrentConfigurationItem overwrites it.
        /// </summary>
        private IConfigurationItem previousConfigurationItem;

        public ConfigurationControlViewModel(ICameraSettingsControlViewModel cameraSettingsControlViewModel,
            ICustomizeControlViewModel customizeControlViewModel,
            IInternetAccessControlViewModel remoteAccessControlViewModel,
            ISiteControlViewModel siteControlViewModel)
        {
            // Assigned before the list exists, so the saved previous page is whatever Get returns
            // before any Set.
            this.CurrentConfigurationItem = cameraSettingsControlViewModel;

            // The order here is the order of the ConfigurationItems collection.
            var configurationItems =
                new ObservableCollection<IConfigurationItem>
                {
                    cameraSettingsControlViewModel,
                    siteControlViewModel,
                    remoteAccessControlViewModel,
                    customizeControlViewModel
                };

            this.ConfigurationItems = configurationItems;
        }

        public ObservableCollection<IConfigurationItem> ConfigurationItems
        {
            get
            {
                return this.Get<ObservableCollection<IConfigurationItem>>();
            }
            private set
            {
                this.Set(value);
            }
        }

        public IConfigurationItem CurrentConfigurationItem
        {
            get
            {
                return this.Get<IConfigurationItem>();
            }
            set
            {
                if (value != null)
                {
                    Log.Info("ControlEvent - Changing configuration page to {0}", value);
                }

                // Recorded on every set, even when the new value is null or the same page.
                this.previousConfigurationItem = this.CurrentConfigurationItem;

                this.Set(value);
            }
        }

        public HelpId HelpId
        {
            get { return this.CurrentConfigurationItem.HelpId; }
        }

        /// <summary>
        /// Going back also goes through the setter, which saves the page being left, so two calls
        /// in a row switch between the same two pages.
        /// </summary>
        public void NavigateToPrevious()
        {
            this.CurrentConfigurationItem = this.previousConfigurationItem;
        }
    }
}
