using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.InternetAccess
{
    /// <summary>
    /// The service to ensure that Remote Access will actually be disabled if all site items are disabled, and possible to be disabled if some site items are disabled.
    /// </summary>
    public interface IRemoteAccessWarningService
    {
        /// <summary>
        /// Prompts a warning for the user, asking whether they really want to disable remote access or not.
        /// </summary>
        /// <param name="owner">The View Model requesting this service.</param>
        /// <param name="isRemote">Determines whether the requested site item is a Remote camera or a Local camera.</param>
        /// <returns>A value indicating whether the enabled site items should be disabled or not.</returns>
        bool DisableRemoteAccess(IViewModelBase owner, bool isRemote);
    }
}
