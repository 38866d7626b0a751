/*
 * Holds a rectangle's position, size and visibility for binding, and derives a drawable Geometry
 * from them. Every setter raises change notifications for all properties, so bindings to the
 * computed Geometry refresh whenever any input changes.
 */
using System.Windows;
using System.Windows.Media;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.MotionDetection.Vmd.RectangleOverlay
{
    public class RectangleControlViewModel : ViewModelBase, IRectangleControlViewModel
    {
        public double Height
        {
            get { return Get<double>("Height"); }
            set
            {
                Set(value, "Height");
                // Notifies everything rather than just Height because Geometry has no stored value
                // and is only re-read when told.
                NotifyAllPropertiesChanged();
            }
        }

        public double Width
        {
            get { return Get<double>("Width"); }
            set
            {
                Set(value, "Width");
                NotifyAllPropertiesChanged();
            }
        }

        public double Top
        {
            get { return Get<double>("Top"); }
            set
            {
                Set(value, "Top");
                NotifyAllPropertiesChanged();
            }
        }

        public double Left
        {
            get { return Get<double>("Left"); }
            set
            {
                Set(value, "Left");
                NotifyAllPropertiesChanged();
            }
        }

        public Geometry Geometry
        {
            get
            {
                // Any visibility other than Visible returns null, so nothing is drawn.
                if (RectangleVisibility == Visibility.Visible)
                {
                    return new RectangleGeometry(new Rect(Left, Top, Width, Height));
                }
                return null;
            }
        }

        public Visibility RectangleVisibility
        {
            get { return Get<Visibility>("RectangleVisibility"); }
            set
            {
                Set(value, "RectangleVisibility");
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Factors are increments, not multipliers: widthScale 0.5 turns Width 100 into 150 and
        /// Left 20 into 30, while 0 leaves values unchanged.
        /// </summary>
        public void Scale(double widthScale, double heightScale)
        {
            Width += (Width * widthScale);
            Height += (Height * heightScale);
            Left += (Left * widthScale);
            Top += (Top * heightScale);
            NotifyAllPropertiesChanged();
        }
    }
}
