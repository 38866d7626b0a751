using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
	/// <summary>
	///     Makes it possible to use the spacebar to select/unselect items in a ListBox or
	///     similar where the associated object might not have focus.
	/// </summary>
	internal class NonFocusSelectionBehavior : Behavior<TextBox>
	{
		private static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand),
			typeof(NonFocusSelectionBehavior));

		/// <summary>
		///     Gets or sets a command to execute.
		/// </summary>
		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.PreviewKeyDown += PreviewKeyDown;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.PreviewKeyDown -= PreviewKeyDown;
		}

		/// <summary>
		/// Handling Space in the preview stage runs the command before the TextBox types a space.
		/// The space is swallowed only when the command runs; otherwise it is typed normally.
		/// </summary>
		private void PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space && Command != null && Command.CanExecute(null))
			{
				Command.Execute(null);
				e.Handled = true;
			}
		}
	}
}
