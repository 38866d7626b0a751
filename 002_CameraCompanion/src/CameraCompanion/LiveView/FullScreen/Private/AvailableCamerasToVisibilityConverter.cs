/*
 * Decides whether a full-screen element shows, by comparing the bound available-camera count with
 * a minimum count passed as the binding parameter and parsed as an integer; converting back
 * throws.
 */
namespace CameraCompanion.LiveView.FullScreen.Private
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    internal class AvailableCamerasToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int availableCameras = (int)value;
            int requiredNumberOfCameras = int.Parse(parameter.ToString(), culture);

            // With 3 cameras and parameter "4", 3 >= 4 is false, so the element collapses; with
            // "3" it is visible.
            return availableCameras >= requiredNumberOfCameras ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
