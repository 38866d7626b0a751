using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Components.LiveView
{
    /// <summary>
    /// Binding converter that multiplies a double source by the factor in ConverterParameter. For
    /// example, 120.0 with "0.5" gives 60.0.
    /// </summary>
    public class FactorConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a value from double to double with given factor.
        /// </summary>
        /// <param name="value">Source value must be double.</param>
        /// <param name="targetType">target type.</param>
        /// <param name="parameter">Conversion factor given as a string (must be parseable to a double)</param>
        /// <param name="culture">CultureInfo.InvariantCulture should be used in parsing, as parameter "Converter parameter values may be influenced by formatting."</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var intValue = (double)value;
            // The invariant culture is used whatever the culture argument is, so "0.5" is read as
            // one half even where the decimal separator is a comma. A non-double value or
            // non-string parameter throws an invalid cast.
            var factor = double.Parse((string)parameter, CultureInfo.InvariantCulture);
            return intValue * factor;
        }

        /// <summary>
        /// Private do-not-use.
        /// </summary>
        /// <returns> Never!</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only. Bindings using this converter must not write back to the source.
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
