/*
 * Turns a touch pinch on an element into a row height, and runs a command when the gesture ends.
 * Each ManipulationDelta multiplies the bound RowDefinition's rendered height by that delta's
 * vertical scale and writes the result to Height, which a binding can carry back to the row.
 * ManipulationCompleted then runs SaveHeightCommand with a null parameter so the final height can
 * be stored. Initialize and Uninitialize attach and detach both handlers as a pair.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Common.UI.Behaviors
{
    internal class GridSplitterTouchBehavior : BehaviorBase<FrameworkElement>
    {
        /// <summary>
        /// This is the row whose ActualHeight is the base for scaling. It must be set before a
        /// manipulation starts, because the delta handler reads it without a null check.
        /// </summary>
        private static readonly DependencyProperty RowDefinitionProperty = DependencyProperty.Register(
                                                                                               "RowDefinition",
                                                                                               typeof(RowDefinition),
                                                                                               typeof(GridSplitterTouchBehavior));

        private static readonly DependencyProperty SaveHeightCommandProperty = DependencyProperty.Register(
                                                                                               "SaveHeightCommand",
                                                                                               typeof(ICommand),
                                                                                               typeof(GridSplitterTouchBehavior));

        /// <summary>
        /// Backs Height, a pixel GridLength that this behavior writes on every delta and never
        /// reads itself.
        /// </summary>
        private static readonly DependencyProperty HeightCommandProperty = DependencyProperty.Register(
                                                                                               "Height",
                                                                                               typeof(GridLength),
                                                                                               typeof(GridSplitterTouchBehavior));

        public RowDefinition RowDefinition
        {
            get
            {
                return (RowDefinition)this.GetValue(RowDefinitionProperty);
            }

            set
            {
                this.SetValue(RowDefinitionProperty, value);
            }
        }

        public ICommand SaveHeightCommand
        {
            get 
            { 
                return (ICommand)this.GetValue(SaveHeightCommandProperty);
            }

            set
            {
                this.SetValue(SaveHeightCommandProperty, value);
            }
        }

        public GridLength Height
        {
            get
            {
                return (GridLength)this.GetValue(HeightCommandProperty);
            }

            set
            {
                this.SetValue(HeightCommandProperty, value);
            }
        }

        protected override void Initialize()
        {
            this.AssociatedObject.ManipulationDelta += this.OnManipulationDelta;
            this.AssociatedObject.ManipulationCompleted += this.OnManipulationCompleted;
        }

        protected override void Uninitialize()
        {
            this.AssociatedObject.ManipulationDelta -= this.OnManipulationDelta;
            this.AssociatedObject.ManipulationCompleted -= this.OnManipulationCompleted;
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // For example, a row ActualHeight of 200 and a delta scale Y of 1.1 give a 220-pixel
            // GridLength. Each delta scales the current ActualHeight, so successive deltas
            // compound as long as the row's height follows Height.
            this.Height = new GridLength(this.RowDefinition.ActualHeight * e.DeltaManipulation.Scale.Y);
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (this.SaveHeightCommand != null)
            {
                // The command is executed without a CanExecute check and gets no parameter, so
                // anything it needs must come from its own bindings or state.
                this.SaveHeightCommand.Execute(null);
            }
        }
    }
}
