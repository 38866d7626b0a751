/*
 * Holds the position and size of one overlay rectangle as bindable properties and builds a
 * drawable geometry from them while the rectangle is visible. The owning overlay calls Scale to
 * stretch the rectangle when its container resizes. Every setter raises notification for all
 * properties, so the computed Geometry refreshes whenever any input changes.
 */
using System.Windows;
using System.Windows.Media;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private
{
    internal class RectangleControlViewModel : ViewModelBase, IRectangleControlViewModel
    {
        public double Height
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public double Width
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public double Top
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public double Left
        {
            get { return Get<double>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public Geometry Geometry
        {
            get
            {
                // While hidden this returns null, so nothing is drawn. Each read builds a new
                // geometry object.
                return RectangleVisibility == Visibility.Visible
                    ? new RectangleGeometry(new Rect(Left, Top, Width, Height)) : null;
            }
        }

        public Visibility RectangleVisibility
        {
            get { return Get<Visibility>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Each factor is a relative growth, not an absolute ratio: every value grows by itself
        /// times the factor. A factor of 0 leaves the value unchanged, and 0.5 turns a width of 100
        /// into 150 and a left of 20 into 30. Each assignment already notifies all properties, so
        /// the final notify repeats that.
        /// </summary>
        public void Scale(double widthScale, double heightScale)
        {
            Width += Width*widthScale;
            Height += Height*heightScale;
            Left += Left*widthScale;
            Top += Top*heightScale;

            NotifyAllPropertiesChanged();
        }
    }
}
