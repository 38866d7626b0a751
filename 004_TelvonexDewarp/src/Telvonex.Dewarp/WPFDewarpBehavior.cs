/*
 * Keeps all dewarp navigation state in DewarpData, where null means the undistorted overview is
 * shown. Center, Zoom and ResetZoom each replace DewarpData at once, with no animation. The
 * property-changed callback then adds, updates or removes the DewarpEffect on the element being
 * dewarped.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Telvonex.Dewarp.Private;
using Telvonex.Core.Logging;

namespace Telvonex.Dewarp
{
	public class WPFDewarpBehavior : DewarpBehavior
	{
		public static readonly DependencyProperty DewarpDataProperty = DependencyProperty.Register("DewarpData", typeof(DewarpData), typeof(WPFDewarpBehavior), new FrameworkPropertyMetadata(OnDewarpDataPropertyChanged));

		public DewarpData DewarpData
		{
			get
			{
				return (DewarpData)GetValue(DewarpDataProperty);
			}
			set
			{
				SetValue(DewarpDataProperty, value);
			}
		}

		protected override bool IsDewarpEnabled
		{
			get
			{
				return !(DewarpData == null);
			}
		}

		protected override double CurrentFieldOfView
		{
			get
			{
				// Valid only while DewarpData is set, because it reads straight from that object.
				return DewarpData.FieldOfView;
			}
		}

		protected override void Center(Point pointToCenterOn, bool isTouchPanEvent = false)
		{
			if (DewarpData == null)
			{
				return;
			}
			PanTilt oldPanTilt = new PanTilt(DewarpData.Pan, DewarpData.Tilt);
			// The field of view for the current zoom factor is kept, so centring changes only pan
			// and tilt.
			double oldFov = TiltFieldOfView(CurrentZoomFactor);
			PanTilt panTilt = DewarpPtzCalculator.CalculateCenterAngles(pointToCenterOn, oldPanTilt, Width, Height, oldFov, TiltOrientation, isTouchPanEvent);
			DewarpData = new DewarpData(new Size(Width, Height), panTilt.Pan, panTilt.Tilt, oldFov, TiltOrientation, NativeImageHeight, LensProfile);
		}

		protected override void Zoom(Point mousePos, double scaleZoomFactor)
		{
			PanTilt candidatePanTilt;
			double candidateFov;
			if (DewarpData == null)
			{
				// From the overview, zooming out does nothing, and zooming in starts at zoom
				// factor 1 at the pan and tilt under the adjusted pointer.
				if (scaleZoomFactor <= 1)
				{
					return;
				}
				candidateFov = 1;
				Point initialHeightMousePos = AdjustInitialHeightPosition(mousePos);
				candidatePanTilt = DewarpPtzCalculator.CalculatePanTiltFromOverviewCoordinates(initialHeightMousePos, Width, Height, TiltOrientation);
			}
			else
			{
				// At zoom factor 1 or less, a shrinking scale returns to the overview by clearing
				// DewarpData.
				if (CurrentZoomFactor <= 1 && scaleZoomFactor < 1)
				{
					DewarpData = null;
					return;
				}
				// Clamps the new zoom factor to the range 1 to 12, as in the animated behaviour;
				// scale 0.5 at factor 1.5 gives 1.
				candidateFov = Math.Min(Math.Max(1, scaleZoomFactor * CurrentZoomFactor), 12);
				PanTilt oldPanTilt = new PanTilt(DewarpData.Pan, DewarpData.Tilt);
				double oldFov = DewarpData.FieldOfView;
				PanTilt.ZoomPanTilt res = DewarpPtzCalculator.CalculateZoomAngles(mousePos, oldPanTilt, Width, Height, oldFov, TiltOrientation);
				candidatePanTilt = res.PanTilt;
				mousePos = res.MousePoint;
			}
			double candidateFieldOfView = TiltFieldOfView(candidateFov);
			PanTilt candidateCenterPanTilt = DewarpPtzCalculator.CalculateExpectedCenter(candidatePanTilt, mousePos, Width, Height, candidateFieldOfView, TiltOrientation);
			DewarpData = new DewarpData(new Size(Width, Height), candidateCenterPanTilt.Pan, candidateCenterPanTilt.Tilt, candidateFieldOfView, TiltOrientation, NativeImageHeight, LensProfile);
		}

		protected override void ResetZoom()
		{
			DewarpData = null;
		}

		private static void OnDewarpDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WPFDewarpBehavior wpfDewarpBehavior = (WPFDewarpBehavior)d;
			wpfDewarpBehavior.DewarpedDataChanged();
		}

		private void DewarpedDataChanged()
		{
			// Null removes the effect, the first snapshot creates a DewarpEffect, and later
			// snapshots update it in place; any effect already on the element is expected to be a
			// DewarpEffect.
			if (DewarpData == null)
			{
				ElementToDewarp.Effect = null;
			}
			else if (ElementToDewarp.Effect == null)
			{
				ElementToDewarp.Effect = new DewarpEffect(DewarpData);
			}
			else
			{
				((DewarpEffect)ElementToDewarp.Effect).SetDewarpData(DewarpData);
			}
		}
	}
}
