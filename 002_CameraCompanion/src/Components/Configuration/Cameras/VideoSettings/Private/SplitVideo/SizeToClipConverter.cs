/*
 * Multi-value binding converter that turns a width and a height into a clip rectangle covering one
 * half of the element. The converter parameter picks the half, and the choice is mirrored for
 * right-to-left UI cultures. Converting back is not supported.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media;

  internal class SizeToClipConverter : IMultiValueConverter
  {
    private static bool IsTextRightToLeft
    {
      get { return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft; }
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Expects exactly two values, width and then height; any other count leaves the target
      // unchanged.
      if (values == null || values.Count() != 2)
      {
        return Binding.DoNothing;
      }

      var width = (double) values[0];
      var height = (double) values[1];

      // Clipping the left side keeps the right half. For width 800 and height 600, the rectangle
      // starts at (400, 0) and is 400 by 600.
      Point topLeftLocation = IsClippingLeftSide(parameter) ? new Point(width/2, 0) : new Point(0, 0);

      return new RectangleGeometry(new Rect(topLeftLocation, new Size(width/2, height)));
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// A null or unparsable parameter keeps the left half in left-to-right cultures and the right
    /// half in right-to-left ones; a parsed value is inverted under right-to-left.
    /// </summary>
    private static bool IsClippingLeftSide(object parameter)
    {
      if (parameter == null)
      {
        return IsTextRightToLeft;
      }

      bool isClippingLeftSide;
      if (Boolean.TryParse(parameter.ToString(), out isClippingLeftSide))
      {
        return IsTextRightToLeft ? !isClippingLeftSide : isClippingLeftSide;
      }

      return IsTextRightToLeft;
    }
  }
}
