// Stand-in for the maker's library Telvonex.Themes (Telvonex.Themes.ThemeImage): base of the markup extensions that give an image of the current theme, and give the new theme's image when the theme changes.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Telvonex.Themes.ThemeImage
{
    [MarkupExtensionReturnType(typeof(ImageSource))]
    public abstract class ThemeImageExtension : MarkupExtension
    {
        private readonly IThemeService themeService;
        private readonly IThemeImageCache imageCache;
        private readonly string imageFileName;
        private readonly string assemblyName;

        protected ThemeImageExtension(IThemeService themeService, IThemeImageCache imageCache, string imageFileName, string assemblyName)
        {
            if (themeService == null)
            {
                throw new ArgumentNullException(nameof(themeService));
            }

            if (imageCache == null)
            {
                throw new ArgumentNullException(nameof(imageCache));
            }

            this.themeService = themeService;
            this.imageCache = imageCache;
            this.imageFileName = imageFileName;
            this.assemblyName = assemblyName;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider == null ? null : serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target != null && target.TargetObject != null && target.TargetObject.GetType().FullName == "System.Windows.SharedDp")
            {
                // Inside a template: the extension is provided again for each instance of it.
                return this;
            }

            if (target != null && target.TargetObject is DependencyObject && target.TargetProperty is DependencyProperty)
            {
                new TargetFollower(this, (DependencyObject)target.TargetObject, (DependencyProperty)target.TargetProperty).Start();
            }

            return CurrentImage();
        }

        private ImageSource CurrentImage()
        {
            return imageCache.GetImage(themeService.CurrentTheme, imageFileName, assemblyName);
        }

        // Sets the target property to the new theme's image on each theme change, while the target lives.
        private sealed class TargetFollower
        {
            private readonly ThemeImageExtension extension;
            private readonly WeakReference<DependencyObject> target;
            private readonly DependencyProperty property;

            public TargetFollower(ThemeImageExtension extension, DependencyObject target, DependencyProperty property)
            {
                this.extension = extension;
                this.target = new WeakReference<DependencyObject>(target);
                this.property = property;
            }

            public void Start()
            {
                extension.themeService.ThemeChanged += OnThemeChanged;
            }

            private void OnThemeChanged(object sender, EventArgs e)
            {
                DependencyObject element;
                if (!target.TryGetTarget(out element))
                {
                    extension.themeService.ThemeChanged -= OnThemeChanged;
                    return;
                }

                var image = extension.CurrentImage();
                if (element.Dispatcher.CheckAccess())
                {
                    element.SetValue(property, image);
                }
                else
                {
                    element.Dispatcher.BeginInvoke(new Action(() => element.SetValue(property, image)));
                }
            }
        }
    }
}
