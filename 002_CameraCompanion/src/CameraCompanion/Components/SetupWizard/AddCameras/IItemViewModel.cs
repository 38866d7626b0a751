using Telvonex.Core;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for ViewModel that represents an item in camera discovery
    /// </summary>
    /// <seealso cref="Telvonex.UI.Mvvm.IViewModelBase" />
    /// <seealso cref="Telvonex.UI.Mvvm.IFilterable" />
    /// <seealso cref="Telvonex.UI.Mvvm.ISelectable" />
    public interface IItemViewModel : IFilterable, ISelectable, IViewModelBase
    {
        /// <summary>
        /// Gets the address.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Gets the port used by the device.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Gets the internet camera information.
        /// </summary>
        OtherSites.InternetCameraInfo InternetCameraInfo { get; }

        /// <summary>
        /// Gets or sets the filter image.
        /// </summary>
        System.Windows.Visibility FilterVisibility { get; set; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        string SerialNumber { get; }
    }
}
