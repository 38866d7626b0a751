using System;
using CameraCompanion.Sites;

namespace CameraCompanion.LogIn
{
    public interface ILogOutService
    {
        event EventHandler LoggingOut;

        bool HasLoggedOutAtLeastOnce { get; }

        /// <summary>
        /// The site to log in to next, when logging out to switch site; the log-in page takes it and clears it.
        /// </summary>
        Site SwitchingToSite { get; set; }

        void LogOut(Site switchingToSite = null);
    }
}
