// Stand-in for the maker's library Telvonex.Themes (Telvonex.Themes.ThemeImage): loads theme images from pack://application:,,,/<assembly>;component/Themes/<theme>/Resources/<file>, falls back to the default theme, and keeps each image loaded once (frozen, so any thread may use it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;

namespace Telvonex.Themes.ThemeImage
{
    // One instance: the program creates it through Func<string, IThemeImageCache> ("CameraCompanion"); the container
    // keeps it, so the theme image extensions that resolve IThemeImageCache get the same one.
    [SingleInstance]
    public class ThemeImageCache : IThemeImageCache
    {
        private const string ImageUriFormat = "pack://application:,,,/{0};component/Themes/{1}/Resources/{2}";

        private static volatile ThemeImageCache current;

        private readonly object sync = new object();
        private readonly Dictionary<string, ImageSource> images = new Dictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);

        public ThemeImageCache(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
            {
                throw new ArgumentNullException(nameof(assemblyName));
            }

            AssemblyName = assemblyName;
            current = this;
        }

        public string AssemblyName { get; private set; }

        public string CurrentTheme { get; set; }

        public string DefaultTheme { get; set; }

        // The image of the current theme, from the cache the program created.
        public static ImageSource GetImage(string imageFileName)
        {
            var cache = current;
            if (cache == null)
            {
                throw new InvalidOperationException("No theme image cache has been created yet.");
            }

            return cache.GetImage(cache.CurrentTheme, imageFileName);
        }

        public ImageSource GetImage(string theme, string imageFileName)
        {
            return GetImage(theme, imageFileName, AssemblyName);
        }

        // Null (and a warning in the log) when neither the theme nor the default theme has the image.
        public ImageSource GetImage(string theme, string imageFileName, string assemblyName)
        {
            if (string.IsNullOrEmpty(imageFileName))
            {
                throw new ArgumentNullException(nameof(imageFileName));
            }

            theme = theme ?? DefaultTheme;
            if (theme == null)
            {
                throw new InvalidOperationException("No theme is set.");
            }

            assemblyName = assemblyName ?? AssemblyName;
            var key = assemblyName + "/" + theme + "/" + imageFileName;
            lock (sync)
            {
                ImageSource image;
                if (images.TryGetValue(key, out image))
                {
                    return image;
                }

                image = Load(assemblyName, theme, imageFileName);
                var defaultTheme = DefaultTheme;
                if (image == null && defaultTheme != null && defaultTheme != theme)
                {
                    image = Load(assemblyName, defaultTheme, imageFileName);
                }

                if (image == null)
                {
                    Log.Warn("Theme image {0} not found in theme {1} of {2}", imageFileName, theme, assemblyName);
                    return null;
                }

                images[key] = image;
                return image;
            }
        }

        private static ImageSource Load(string assemblyName, string theme, string imageFileName)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, ImageUriFormat, assemblyName, theme, imageFileName));
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = uri;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
