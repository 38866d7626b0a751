/*
 * Carries a navigation target address together with a callback that cancels that navigation; both
 * are set once at construction.
 */
using System;

namespace CameraCompanion.SignIn.Private
{
    internal class NavigatingData
    {
        public NavigatingData(Uri uri, Action cancelNavigate)
        {
            Uri = uri;
            CancelNavigate = cancelNavigate;
        }

        public Uri Uri { get; private set; }

        public Action CancelNavigate { get; private set; }
    }
}
