/*
 * One-way converter that negates a bool for bindings. Null passes through as null, a non-bool
 * value makes the cast throw, and ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
	public class BooleanInverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			if (value == null)
				return null;

			return !((bool)value);
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
