/*
 * Positions a Popup next to its placement target using named horizontal and vertical alignments.
 * Initialize switches the popup to Custom placement and installs a callback. WPF calls that
 * callback with the popup and target sizes, and it turns HorizontalPlacement and VerticalPlacement
 * into a single offset from the target's top-left corner. Only one candidate position is returned,
 * with horizontal as its primary axis.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.UIResources.Behaviors.PopupBehaviors;

namespace CameraCompanion.Common.UI.Behaviors.PopupBehaviors
{
    internal class PopupPlacementBehavior : BehaviorBase<Popup>
    {
        public static readonly DependencyProperty HorizontalPlacementProperty =
            DependencyProperty.Register("HorizontalPlacement", typeof(HorizontalPlacement), typeof(PopupPlacementBehavior));

        public static readonly DependencyProperty VerticalPlacementProperty =
            DependencyProperty.Register("VerticalPlacement", typeof(VerticalPlacement), typeof(PopupPlacementBehavior));

        public HorizontalPlacement HorizontalPlacement
        {
            get
            {
                return (HorizontalPlacement)GetValue(HorizontalPlacementProperty);
            }

            set
            {
                SetValue(HorizontalPlacementProperty, value);
            }
        }

        public VerticalPlacement VerticalPlacement
        {
            get
            {
                return (VerticalPlacement)GetValue(VerticalPlacementProperty);
            }

            set
            {
                SetValue(VerticalPlacementProperty, value);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Custom placement is required for CustomPopupPlacementCallback to be used. Any
            // Placement already set on the popup is overwritten here.
            this.AssociatedObject.Placement = PlacementMode.Custom;
            this.AssociatedObject.CustomPopupPlacementCallback = this.CustomPopupPlacementCallback;
        }

        /// <summary>
        /// The offset argument is not used. Example: a 200x100 popup on an 80x40 target with Right
        /// and Center gives X = 80 and Y = -50 + 20 = -30.
        /// </summary>
        private CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            var popupOffset = new Point
                                  {
                                      X = GetHorizontalOffset(popupSize, targetSize, this.HorizontalPlacement),
                                      Y = GetVerticalOffset(popupSize, targetSize, this.VerticalPlacement),
                                  };

            return new[]
                       {
                           new CustomPopupPlacement(popupOffset, PopupPrimaryAxis.Horizontal)
                       };
        }

        /// <summary>
        /// Top puts the popup's bottom edge on the target's top edge, Bottom puts its top edge on
        /// the target's bottom edge, and Center lines up the two vertical centres.
        /// </summary>
        private static double GetVerticalOffset(Size popupSize, Size targetSize, VerticalPlacement verticalPlacement)
        {
            switch (verticalPlacement)
            {
                case VerticalPlacement.Top:
                    return -popupSize.Height;
                case VerticalPlacement.Bottom:
                    return targetSize.Height;
                case VerticalPlacement.Center:
                    return -(popupSize.Height / 2d) + (targetSize.Height / 2d);
                default:
                    // Any value other than the three handled cases throws through
                    // Asserter.FailException.
                    throw Asserter.FailException("Invalid vertical placement " + verticalPlacement);
            }   
        }

        /// <summary>
        /// Left ends the popup at the target's left edge and Right starts it at the target's right
        /// edge. For Center, a 200-wide popup over an 80-wide target gives -100 + 40 = -60.
        /// </summary>
        private static double GetHorizontalOffset(Size popupSize, Size targetSize, HorizontalPlacement horizontalPlacement)
        {
            switch (horizontalPlacement)
            {
                case HorizontalPlacement.Left:
                    return -popupSize.Width;
                case HorizontalPlacement.Right:
                    return targetSize.Width;
                case HorizontalPlacement.Center:
                    return -(popupSize.Width / 2d) + (targetSize.Width / 2d);
                default:
                    throw Asserter.FailException("Invalid vertical placement " + horizontalPlacement);
            }   
        }
    }
}
