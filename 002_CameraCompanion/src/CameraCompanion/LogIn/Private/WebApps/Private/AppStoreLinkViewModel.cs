/*
 * Provides one fixed address, the App Store redirect, to the app-link base class, and passes the
 * shell on to that base.
 */
using Common.OS;

namespace CameraCompanion.LogIn.Private.WebApps.Private
{
    class AppStoreLinkViewModel : AppLinkViewModelBase
    {
        private const string AppStoreLink = "http://www.vendor.example/r/cameracompanionappstore";

        public AppStoreLinkViewModel(IShell shell)
            : base(shell)
        {
        }

        /// <summary>
        /// This is the only difference from the Android link view model.
        /// </summary>
        protected override string GetWebAddress()
        {
            return AppStoreLink;
        }
    }
}
