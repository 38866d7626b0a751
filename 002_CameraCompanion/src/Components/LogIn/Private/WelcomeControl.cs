/*
 * A welcome content control with two bindable properties for the site links, where the links are
 * enabled by default. When initialized, it merges its own resource dictionary. It then takes its
 * style from that dictionary, keyed by its type, and falls back to an application-wide lookup.
 */
namespace CameraCompanion.Components.LogIn.Private
{
	using System;
	using System.Windows;
	using System.Windows.Controls;

	internal class WelcomeControl : ContentControl
	{
		private const string ResourcePath = "pack://application:,,,/Components/LogIn/Private/WelcomeResources.xaml";

		public static readonly DependencyProperty CreateSiteLinkVisibilityProperty
			= DependencyProperty.Register("CreateSiteLinkVisibility",
										  typeof (Visibility),
										  typeof (WelcomeControl));

		public static readonly DependencyProperty AreSiteLinksEnabledProperty
			= DependencyProperty.Register("AreSiteLinksEnabled",
										  typeof (bool),
										  typeof (WelcomeControl),
										  new PropertyMetadata(true));

		public Visibility CreateSiteLinkVisibility
		{
			get { return (Visibility) GetValue(CreateSiteLinkVisibilityProperty); }
			set { SetValue(CreateSiteLinkVisibilityProperty, value); }
		}

		public bool AreSiteLinksEnabled
		{
			get { return (bool) GetValue(AreSiteLinksEnabledProperty); }
			set { SetValue(AreSiteLinksEnabledProperty, value); }
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			Resources.MergedDictionaries.Add(new ResourceDictionary {Source = new Uri(ResourcePath)});

			// The local lookup comes first because the merged dictionary was just added;
			// FindResource throws if no application resource matches either.
			Style = Resources[typeof (WelcomeControl)] as Style
					?? Application.Current.FindResource(typeof (WelcomeControl)) as Style;
		}
	}
}
