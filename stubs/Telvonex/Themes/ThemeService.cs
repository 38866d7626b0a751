// Stand-in for the maker's library Telvonex.Themes: keeps the themes the program has and the current one, raises ThemeChanged when it changes, and tells the image cache which theme's images to serve.
using System;
using System.Collections.Generic;
using Telvonex.Core.DependencyInjection;
using Telvonex.Themes.ThemeImage;

namespace Telvonex.Themes
{
    // One instance: the program creates it through Func<IThemeImageCache, IThemeService>; the container keeps
    // that first instance and hands it to everyone who resolves IThemeService afterwards.
    [SingleInstance]
    public class ThemeService : IThemeService
    {
        private readonly IThemeImageCache imageCache;
        private readonly List<string> themes = new List<string>();
        private string currentTheme;

        public ThemeService(IThemeImageCache imageCache)
        {
            if (imageCache == null)
            {
                throw new ArgumentNullException(nameof(imageCache));
            }

            this.imageCache = imageCache;
        }

        public event EventHandler ThemeChanged;

        public string CurrentTheme
        {
            get
            {
                return currentTheme;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                if (themes.Count > 0 && !themes.Contains(value))
                {
                    throw new ArgumentException("Unknown theme '" + value + "'; the themes are: " + string.Join(", ", themes), nameof(value));
                }

                if (value == currentTheme)
                {
                    return;
                }

                currentTheme = value;
                imageCache.CurrentTheme = value;
                var handler = ThemeChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        // The first theme is the default one: its images stand in for those another theme lacks.
        // No theme is selected here; setting CurrentTheme does that and raises ThemeChanged.
        public void Init(IEnumerable<string> themeNames)
        {
            if (themeNames == null)
            {
                throw new ArgumentNullException(nameof(themeNames));
            }

            var names = new List<string>(themeNames);
            if (names.Count == 0 || names.Exists(string.IsNullOrEmpty))
            {
                throw new ArgumentException("The theme names must be given and not be empty.", nameof(themeNames));
            }

            themes.Clear();
            themes.AddRange(names);
            imageCache.DefaultTheme = themes[0];
        }
    }
}
