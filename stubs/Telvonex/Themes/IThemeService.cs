// Stand-in for the maker's library Telvonex.Themes: the program's themes, the current one, and the news that it changed.
using System;
using System.Collections.Generic;

namespace Telvonex.Themes
{
    public interface IThemeService
    {
        string CurrentTheme { get; set; }

        event EventHandler ThemeChanged;

        void Init(IEnumerable<string> themes);
    }
}
