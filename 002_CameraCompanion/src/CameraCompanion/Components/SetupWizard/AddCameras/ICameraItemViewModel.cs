using System.Net;
using System.Windows.Media;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for view model holding data about a found camera
    /// </summary>
    public interface ICameraItemViewModel : IItemViewModel
    {
        /// <summary>
        /// Gets the index of the videoSource device.
        /// </summary>
        int VideoSourceIndex { get; }

        /// <summary>
        /// Camera status.
        /// </summary>
        CameraItemStatus Status { get; }

        /// <summary>
        /// Source of the image that displays image from the camera. Always <see langword="null"/> if image is not retrived.
        /// </summary>
        ImageSource Source { get; }

        /// <summary>
        /// Gets or sets the camera name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the credentials used to authenticate at camera.
        /// </summary>
        NetworkCredential Credentials { get; }

        /// <summary>
        /// Gets the video source count.
        /// </summary>
        int VideoSourceCount { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has PIR support.
        /// </summary>
        bool HasPirSupport { get; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Gets the name of the model.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is a multiple view device.
        /// </summary>
        bool IsMultipleViewDevice { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is editing.
        /// This is set to true on double-click in name text box, if it is previously false.
        /// </summary>
        bool IsEditing { get; set; }

        /// <summary>
        /// Gets the local address in original site.
        /// If camera was discovered by H:MMMM next to the camera name there will be local address until you hover over the camera,
        /// when local address will be replaced by internet address. That's is why this property is read-only 
        /// </summary>
        string LocalAddressInOriginalSite { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has added from other site.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance has added from other site; otherwise, <see langword="false" />.
        /// </value>
        bool IsAddedFromOtherSite { get; }
    }
}
