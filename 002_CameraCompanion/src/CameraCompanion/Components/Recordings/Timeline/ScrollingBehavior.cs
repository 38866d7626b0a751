using System.Windows;
using System.Windows.Controls;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings.Timeline
{
	/// <summary>
	/// Attached behavior for a ScrollViewer to handle scrolling.
	/// </summary>
	public class ScrollingBehavior : BehaviorBase<ScrollViewer>
	{
		public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset",
			typeof(double), typeof(ScrollingBehavior), new PropertyMetadata(OnVerticalOffsetChanged));

		/// <summary>
		/// Gets or sets the vertical scroll position.
		/// </summary>
		public double VerticalOffset
		{
			// Reads the live scroll position, so it reflects user scrolling; only the setter goes
			// through the dependency property.
			get
			{
				return this.AssociatedObject.VerticalOffset;
			}
			set
			{
				this.SetValue(VerticalOffsetProperty, value);
			}
		}

		/// <summary>
		/// Runs only when the value changes, so setting the same offset twice does not scroll
		/// again.
		/// </summary>
		private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var scrollingBehavior = (ScrollingBehavior)d;
			var offset = (double)e.NewValue;
			scrollingBehavior.AssociatedObject.ScrollToVerticalOffset(offset);
		}
	}
}
