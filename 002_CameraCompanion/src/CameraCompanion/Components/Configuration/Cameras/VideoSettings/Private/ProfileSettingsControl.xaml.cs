/*
 * Code-behind for the profile settings XAML control. It loads its markup and adds one double
 * dependency property, HighProfileWidth, so a width for the high profile can be set or bound from
 * XAML.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using JetBrains.Annotations;

#endregion

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal partial class ProfileSettingsControl
    {
        /// <summary>
        /// Registered without metadata, so its default value is 0.0 and changes run no callback.
        /// </summary>
        public static readonly DependencyProperty HighProfileWidthProperty =
            DependencyProperty.Register("HighProfileWidth", typeof(double), typeof(ProfileSettingsControl));
        

        public ProfileSettingsControl()
        {
            InitializeComponent();
        }

        public double HighProfileWidth
        {
            get { return (double)GetValue(HighProfileWidthProperty); }
            set { SetValue(HighProfileWidthProperty, value); }
        }
    }
}
