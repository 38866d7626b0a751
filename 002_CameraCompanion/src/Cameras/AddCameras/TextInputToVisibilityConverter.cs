using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Show the error message when visibility for field is correct and
    /// and error message is shown.
    /// </summary>
    internal class TextInputToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // At least two values are required. If either value is not a bool, for example before
            // its binding resolves, the message stays visible.
            if (values[0] is bool && values[1] is bool)
            {
                // Validation is hidden when field is disabled.
                bool isFieldVisible = !(bool)values[0];
                // Collapsed when the second value is true or the first is false. Visible only when
                // the first is true and the second false.
                if ((bool)values[1] || isFieldVisible)
                {
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
