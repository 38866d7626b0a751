// Stand-in for the maker's library Telvonex.Themes: the current theme of the program.
namespace Telvonex.Themes
{
    public interface IThemeService
    {
        string CurrentTheme { get; set; }
    }
}
