/*
 * One-way WPF converter that turns a bool into a horizontal offset: true gives -158 and false
 * gives 0. Converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal class BoolToXPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value makes this cast throw.
            var selectButtonVisible = (bool) value;
            return selectButtonVisible ? -158d : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
