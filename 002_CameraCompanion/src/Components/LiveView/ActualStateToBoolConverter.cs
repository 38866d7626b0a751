namespace CameraCompanion.Components.LiveView
{
	using System;
	using System.Windows;
	using System.Windows.Data;

	using CameraCompanion.Media.Video;

	public class ActualStateToBoolConverter : IValueConverter
	{
		
		/// <summary>
		/// Converts a source value to the specified target type.
		/// </summary>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Anything that is not an ActualState, including null and UnsetValue, leaves the
			// target unchanged instead of forcing false.
			if (!(value is ActualState) || value == DependencyProperty.UnsetValue)
			{
				return Binding.DoNothing;
			}

			// Only None and Connecting map to false; every other ActualState value yields true.
			var actualState = (ActualState) value;
			if (actualState == ActualState.None)
			{
				return false;
			}

			if (actualState == ActualState.Connecting)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Converts a binding target value to the source binding value or values.
		/// </summary>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only; a TwoWay binding through this converter throws.
			throw new NotSupportedException();
		}
	}
}
