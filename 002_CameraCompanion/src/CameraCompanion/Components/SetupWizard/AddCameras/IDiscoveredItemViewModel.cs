using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for view model holding data about a found device, before we know
    /// if it is an add-able camera.
    /// </summary>
    public interface IDiscoveredItemViewModel : IItemViewModel
    {
        /// <summary>
        /// Gets the status message.
        /// </summary>
        /// <value>
        /// The status message.
        /// </value>
        string StatusMessage { get; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        CameraItemStatus Status { get; set; }

        /// <summary>
        /// <para>Contacts camera and checks if it is possible to make VAPIX call to the camera.</para>
        /// <para>Implemented with retries to mitigate issues related to multiple devices being contacted at once.</para>
        /// <para>Can take argument to cancel contacting e.g. when device is deleted from list</para>
        /// </summary>
        Task<CameraItemStatus> ContactCameraAsync(CancellationToken ct);

        /// <summary>
        /// Connects to camera. Credentials are suggested from pool of default passwords.
        /// </summary>
        /// <returns>Returns <see cref="CameraItemStatus"/> indicating how connection went</returns>
        Task<CameraItemStatus> ConnectAsync();


        /// <summary>
        /// Resets password and cancels connect.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        void ResetPasswordAndCancelConnect(string newPassword);

        /// <summary>
        /// Gets a value indicating whether this instance has added from other site.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance has added from other site; otherwise, <see langword="false" />.
        /// </value>
        bool IsAddedFromOtherSite { get; }
    }
}
