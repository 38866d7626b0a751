// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Themes): the theme dictionary the help viewer window uses.
using System;

namespace Telvonex.UI.Themes
{
    public static class HelpViewerResourcesExtension
    {
        public static Uri Theme { get; private set; }

        public static void SetTheme(Uri theme)
        {
            Theme = theme;
        }
    }
}
