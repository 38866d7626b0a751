using System;
using System.Runtime.InteropServices;
using System.Windows.Navigation;
using SHDocVw;

namespace CameraCompanion.SignIn.Private
{
    internal partial class WebBrowserBehavior
    {
        private const int NavigateErrorDispId = 271;

        /// <summary>
        /// Once the first page has loaded, listens to the browser's NavigateError event (DWebBrowserEvents2), which the WPF
        /// browser does not pass on.
        /// </summary>
        private void SubscribeToNavigateErrorEvent(object sender, NavigationEventArgs navigationEventArgs)
        {
            var browser = GetWebBrowserInterface();
            if (browser == null)
            {
                return;
            }

            AssociatedObject.LoadCompleted -= SubscribeToNavigateErrorEvent;
            ComEventsHelper.Combine(browser, typeof(DWebBrowserEvents2).GUID, NavigateErrorDispId,
                new DWebBrowserEvents2_NavigateErrorEventHandler(NavigateError));
        }
    }
}
