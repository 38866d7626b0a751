using System.Collections.Generic;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Components.SetupWizard.AddCameras.OtherSites
{
    /// <summary>
    /// Interface for service that takes internet sites and manages cameras from other sites.
    /// </summary>
    public interface ICamerasFromOtherSitesService
    {
        /// <summary>
        /// Generates the filtered camera list. Matching filter on username, password and name in other sites.
        /// </summary>
        /// <param name="internetSites">The IList of internet sites.</param>
        /// <param name="discoveredCameras">The discovered cameras.</param>
        /// <param name="updateAction">The update action.</param>
        /// <returns>The generated list</returns>
        IEnumerable<IInternetCameraViewModel> GenerateFilteredCameraList(
            IEnumerable<InternetSite> internetSites, ICameraCollection discoveredCameras,
            System.Action updateAction);
    }
}
