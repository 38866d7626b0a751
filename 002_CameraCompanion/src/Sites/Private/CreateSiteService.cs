using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.Access.Password;
using Telvonex.Core.Logging;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// Creates a site: a new current site with its password and its cameras.
    /// </summary>
    internal class CreateSiteService : ICreateSiteService
    {
        private readonly ISiteService siteService;
        private readonly IPasswordService passwordService;
        private readonly IAddCameraService addCameraService;

        public CreateSiteService(ISiteService siteService, IPasswordService passwordService, IAddCameraService addCameraService)
        {
            this.siteService = siteService;
            this.passwordService = passwordService;
            this.addCameraService = addCameraService;
        }

        public void CreateSite(string siteName, string password, IList<AddableCamera> cameras)
        {
            Log.Info("Creating site {0} with {1} cameras", siteName, cameras.Count);
            siteService.AddNewCurrentSite(siteName);
            passwordService.SetPassword(password, false);
            addCameraService.AddCameras(cameras);
        }
    }
}
