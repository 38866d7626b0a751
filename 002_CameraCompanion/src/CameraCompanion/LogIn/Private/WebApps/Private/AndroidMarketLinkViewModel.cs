/*
 * Provides one fixed address, the Android store redirect, to the app-link base class, and passes
 * the shell on to that base.
 */
using Common.OS;

namespace CameraCompanion.LogIn.Private.WebApps.Private
{
    class AndroidMarketLinkViewModel : AppLinkViewModelBase
    {
        private const string AndroidMarketLink = "http://www.vendor.example/r/cameracompanionandroid";

        public AndroidMarketLinkViewModel(IShell shell)
            : base(shell)
        {
        }

        /// <summary>
        /// This is the only difference from the other link view model.
        /// </summary>
        protected override string GetWebAddress()
        {
            return AndroidMarketLink;
        }
    }
}
