namespace CameraCompanion.Components.ContactInformation
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>Converts null to <see cref="DependencyProperty.UnsetValue"/> to allow
    /// the ImageBrush in the Contact Information control to fill in atomatically if the
    /// contact information does not have a custom image. </summary>
    public class NullImageConverter : IValueConverter
    {
        /// <summary>Converts a given value.</summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // UnsetValue makes the binding use its FallbackValue or the target's default, not
                // assign null, so the brush keeps its automatic image.
                return DependencyProperty.UnsetValue;
            }

            return value;
        }

        /// <summary>Converts a value back.</summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
}
