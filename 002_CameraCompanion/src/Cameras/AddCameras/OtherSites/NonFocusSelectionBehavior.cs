/*
 * A WPF behavior that lets a TextBox run a bound command on the Space key. Attaching hooks the
 * box's PreviewKeyDown and detaching unhooks it. The handler runs the command only when it is set
 * and reports that it can execute.
 */
namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Interactivity;

	internal class NonFocusSelectionBehavior : Behavior<TextBox>
	{
		private static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(NonFocusSelectionBehavior));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			this.AssociatedObject.PreviewKeyDown += this.PreviewKeyDown;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			this.AssociatedObject.PreviewKeyDown -= this.PreviewKeyDown;
		}

		private void PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if ((e.Key == Key.Space) && (this.Command != null) && this.Command.CanExecute(null))
			{
				this.Command.Execute(null);
				// Marking the event handled stops the Space key from routing on to the TextBox.
				e.Handled = true;
			}
		}
	}
}
