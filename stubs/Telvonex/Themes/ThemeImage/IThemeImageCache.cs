// Stand-in for the maker's library Telvonex.Themes (Telvonex.Themes.ThemeImage): loads the images of a theme from an assembly's resources and keeps them.
using System.Windows.Media;

namespace Telvonex.Themes.ThemeImage
{
    public interface IThemeImageCache
    {
        // The assembly whose Themes/<theme>/Resources/ folder holds the images.
        string AssemblyName { get; }

        // Set by the theme service.
        string CurrentTheme { get; set; }

        // Images that the current theme lacks come from this theme; set by the theme service.
        string DefaultTheme { get; set; }

        ImageSource GetImage(string theme, string imageFileName);

        ImageSource GetImage(string theme, string imageFileName, string assemblyName);
    }
}
