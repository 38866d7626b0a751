/*
 * A content control for the welcome area that exposes whether the create-site link is visible and
 * whether site links are enabled. On initialization it merges a resource dictionary from the
 * application package and chooses its own style from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.LogIn.Private
{
    internal class WelcomeControl : ContentControl
    {
        /// <summary>
        /// No metadata is given, so the default is Visibility.Visible, the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty CreateSiteLinkVisibilityProperty = DependencyProperty.Register(
            "CreateSiteLinkVisibility", typeof(Visibility), typeof(WelcomeControl));

        /// <summary>
        /// Site links start enabled unless this is set to false.
        /// </summary>
        public static readonly DependencyProperty AreSiteLinksEnabledProperty = DependencyProperty.Register(
            "AreSiteLinksEnabled", typeof(bool), typeof(WelcomeControl),new PropertyMetadata(true));

        public Visibility CreateSiteLinkVisibility
        {
            get { return (Visibility)GetValue(CreateSiteLinkVisibilityProperty); }
            set { SetValue(CreateSiteLinkVisibilityProperty, value); }
        }

        public bool AreSiteLinksEnabled
        {
            get { return (bool)GetValue(AreSiteLinksEnabledProperty); }
            set { SetValue(AreSiteLinksEnabledProperty, value); }
        }

        const string ResourcePath =
            "pack://application:,,,/LogIn/Private/WelcomeResources.xaml";

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The dictionary is merged after base initialization and before the style lookup on
            // the next line, so a style defined in that file can be found.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(ResourcePath) });
            // A Style keyed by this type in the control's own or merged resources wins. Otherwise
            // the lookup falls back to application resources, and FindResource throws if that key
            // is missing there too.
            Style = (Resources[typeof(WelcomeControl)] as Style) ?? Application.Current.FindResource(typeof(WelcomeControl)) as Style;
        }
    }
}
