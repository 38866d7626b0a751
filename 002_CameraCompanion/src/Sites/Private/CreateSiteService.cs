/*
 * Sets up a newly created site by calling five services in a fixed order. The site is added and
 * made current, its password is set, and the given cameras are added. The creator then becomes the
 * current user at administrator level, and the camera service is marked as logged in. The password
 * and camera calls name no site, so they run only after the new site has become current.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using Telvonex.Core.Logging;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// Creates a site: a new current site with its password and its cameras, which its creator, the site's
    /// administrator, is logged in to.
    /// </summary>
    internal class CreateSiteService : ICreateSiteService
    {
        private readonly ISiteService siteService;
        private readonly IPasswordService passwordService;
        private readonly IAddCameraService addCameraService;
        private readonly ICurrentUserService currentUserService;
        private readonly ICameraService cameraService;

        public CreateSiteService(ISiteService siteService, IPasswordService passwordService, IAddCameraService addCameraService,
            ICurrentUserService currentUserService, ICameraService cameraService)
        {
            this.siteService = siteService;
            this.passwordService = passwordService;
            this.addCameraService = addCameraService;
            this.currentUserService = currentUserService;
            this.cameraService = cameraService;
        }

        public void CreateSite(string siteName, string password, IList<AddableCamera> cameras)
        {
            // A null camera list throws here, on Count, before any site is added or any setting
            // changes.
            Log.Info("Creating site {0} with {1} cameras", siteName, cameras.Count);
            siteService.AddNewCurrentSite(siteName);
            passwordService.SetPassword(password, false);
            addCameraService.AddCameras(cameras);
            currentUserService.SetCurrentUser(UserAccessLevel.Administrator);
            cameraService.IsLoggedIn = true;
        }
    }
}
