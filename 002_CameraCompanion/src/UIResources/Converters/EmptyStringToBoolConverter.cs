namespace CameraCompanion.UIResources.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// An IValueConverter string bool converter.
    /// </summary>
    public class EmptyStringToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Converts the input to another format.
        /// </summary>
        /// <param name="value">The input to convert.</param>
        /// <param name="targetType">itemType of binding target property.</param>
        /// <param name="parameter">The conversion parameter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>True if the input is null, empty or white space; otherwise false.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null counts as empty, so an unset source yields true.
            if (value == null)
            {
                return true;
            }

            // Any other value goes through ToString, so non-string input is accepted. Example: "
            // " gives true, while "0" or 0 gives false.
            return string.IsNullOrWhiteSpace(value.ToString());
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The input to convert.</param>
        /// <param name="targetType">itemType of binding target property.</param>
        /// <param name="parameter">The conversion parameter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Never returns; always throws.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A two-way binding fails as soon as the target pushes a value back.
            throw new NotSupportedException();
        }
    }
}
