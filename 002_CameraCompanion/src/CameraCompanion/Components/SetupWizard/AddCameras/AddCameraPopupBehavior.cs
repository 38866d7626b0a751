/*
 * Keeps a Popup attached to its placement target while that target moves. On open it listens to
 * the target's LayoutUpdated, and on each layout pass it nudges the popup's HorizontalOffset up
 * and back, which makes the Popup recompute its position. The listener is removed on close, and
 * none is added when the popup has no placement target.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
	/// <summary>
	///     This behavior is used to force a popup window to reposition itself regardless of how its parent is moved.
	/// </summary>
	internal class AddCameraPopupBehavior : Behavior<Popup>
	{
		private const double OffsetMovement = 0.0001;

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Opened += PopupOpened;
			AssociatedObject.Closed += PopupClosed;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.Opened -= PopupOpened;
			AssociatedObject.Closed -= PopupClosed;
		}

		private void PopupOpened(object sender, EventArgs e)
		{
			if (AssociatedObject.PlacementTarget != null)
			{
				AssociatedObject.PlacementTarget.LayoutUpdated += PlacementTarget_LayoutUpdated;
				return;
			}
		}

		private void PlacementTarget_LayoutUpdated(object sender, EventArgs e)
		{
			// The net offset is unchanged; only the two change notifications matter.
			AssociatedObject.HorizontalOffset += OffsetMovement;
			AssociatedObject.HorizontalOffset -= OffsetMovement;
		}

		private void PopupClosed(object sender, EventArgs e)
		{
			if (AssociatedObject.PlacementTarget != null)
			{
				AssociatedObject.PlacementTarget.LayoutUpdated -= PlacementTarget_LayoutUpdated;
				return;
			}
		}
	}
}
