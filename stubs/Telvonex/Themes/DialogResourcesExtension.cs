// Stand-in for the maker's library Telvonex.Themes: the theme dictionary of the dialogs, set once at start and given to a dialog's resources by {DialogResources}.
using System;
using System.Windows;
using System.Windows.Markup;

namespace Telvonex.Themes
{
    [MarkupExtensionReturnType(typeof(ResourceDictionary))]
    public class DialogResourcesExtension : MarkupExtension
    {
        public static Uri Theme { get; private set; }

        public static void SetTheme(Uri theme)
        {
            if (theme == null)
            {
                throw new ArgumentNullException(nameof(theme));
            }

            Theme = theme;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var theme = Theme;
            return theme == null ? new ResourceDictionary() : new ResourceDictionary { Source = theme };
        }
    }
}
