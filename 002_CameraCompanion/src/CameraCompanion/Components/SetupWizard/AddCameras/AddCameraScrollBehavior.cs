using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
	internal class AddCameraScrollBehavior : Behavior<ListBox>
	{
		public static readonly DependencyProperty ClosePopupCommandProperty = DependencyProperty.RegisterAttached("ClosePopupCommand",
			typeof(ICommand), typeof(AddCameraScrollBehavior));

		private const string TextBoxViewName = "TextBoxView";
		/// <summary>
		/// Vertical offset above which a wheel scroll closes the popup.
		/// </summary>
		private const int ScrollLimit = 50;

		public ICommand ClosePopupCommand
		{
			get { return (ICommand)GetValue(ClosePopupCommandProperty); }
			set { SetValue(ClosePopupCommandProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.PreviewMouseWheel += OnMouseScroll;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.PreviewMouseWheel -= OnMouseScroll;
		}

		/// <summary>
		/// Only reacts when the first visual child is a ScrollViewer, as in a templated ListBox;
		/// otherwise the wheel event is left alone.
		/// </summary>
		private void OnMouseScroll(object sender, MouseWheelEventArgs e)
		{
			if (VisualTreeHelper.GetChild(AssociatedObject, 0) is ScrollViewer == false)
			{
				return;
			}

			var scrollViewer = (ScrollViewer)VisualTreeHelper.GetChild(this.AssociatedObject, 0);

			// If we have scrolled inside the CameraList after the toolbar has disappeared
			// OR if we are in the internet listing and the toolbar has disappeared, close the popup
			if (scrollViewer.VerticalOffset > ScrollLimit && ClosePopupCommand != null && ClosePopupCommand.CanExecute(null))
			{
				ClosePopupCommand.Execute(null);
			}

			/*If the scrolling came from the textbox inside the CameraItemView, scrolling with mousewheel
			* will not work on the CameraList due to the textbox consuming the event before it is handled.
			* This creates a copy of the event directly sent to the original source and scrolls instead.
			* NOTE: Needs to be set after ClosePopupCommand above, since it removes the header for list!
			*/
			if (e.Handled || e.OriginalSource.GetType().Name != TextBoxViewName)
			{
				return;
			}

			// Delta is positive when the wheel turns away from the user, so subtracting it scrolls
			// up. From offset 300, a delta of 120 gives 180.
			scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
			// Marking the event handled keeps the TextBox from consuming it as well.
			e.Handled = true;
		}
	}
}
