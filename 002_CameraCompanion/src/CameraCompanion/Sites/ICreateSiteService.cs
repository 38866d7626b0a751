/*
 * Creates a site from a name, a password and a list of addable cameras.
 */
namespace CameraCompanion.Sites
{
    using System.Collections.Generic;

    using Cameras;

    public interface ICreateSiteService
    {
        void CreateSite(string siteName, string password, IList<AddableCamera> cameras);
    }
}
