/*
 * Turns mouse wheel notches over an element into whole steps of a bound Position, kept between 0
 * and Maximum. Initialize and Uninitialize attach and detach the wheel handler. The handler reads
 * Position and Maximum on every wheel event and writes only Position.
 */
using System.Windows;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Common.UI.Behaviors
{
    internal class SliderScrollBehavior : BehaviorBase<FrameworkElement>
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
                                                                                             "Position",
                                                                                             typeof(int),
                                                                                             typeof(SliderScrollBehavior));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
                                                                                             "Maximum",
                                                                                             typeof(int),
                                                                                             typeof(SliderScrollBehavior));

        private const int SingleMouseWheelTickDelta = 120;

        public int Maximum
        {
            get
            {
                return (int)this.GetValue(MaximumProperty);
            }

            set
            {
                this.SetValue(MaximumProperty, value);
            }
        }

        public int Position
        {
            get
            {
                return (int)this.GetValue(PositionProperty);
            }

            set
            {
                this.SetValue(PositionProperty, value);
            }
        }

        protected override void Initialize()
        {
            this.AssociatedObject.PreviewMouseWheel += this.OnPreviewMouseWheel;
        }

        protected override void Uninitialize()
        {
            this.AssociatedObject.PreviewMouseWheel -= this.OnPreviewMouseWheel;
        }

        private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Integer division: a Delta of 120 gives +1 and -240 gives -2, while a fine-grained
            // Delta of 60 gives 0 and leaves Position unchanged.
            var modifyAmount = e.Delta / SingleMouseWheelTickDelta;
            var position = this.Position;
            position += modifyAmount;
            
            // The lower clamp comes first, so a Maximum below 0 wins: with Maximum -1 the result
            // is -1. Example: Position 9, Maximum 10 and Delta 360 give 12, which is clamped to
            // 10.
            position = System.Math.Max(position, 0);
            position = System.Math.Min(position, this.Maximum);
            
            this.Position = position;
            // The event is marked handled even when Position did not change, so an enclosing
            // scroll viewer does not also scroll.
            e.Handled = true;
        }
    }
}
