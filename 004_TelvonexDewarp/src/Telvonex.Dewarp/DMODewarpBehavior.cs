/*
 * Drives a dewarping transform, obtained when the video opens, by turning pan, tilt, zoom and
 * center requests into WPF animations. Each animated value goes through a dependency property
 * whose changed callback passes it to the dewarping service, so the service follows every frame.
 * Zooming in from the overview first places the view at its target and then fades the effect level
 * from 0 to 1. Zooming out at the widest zoom fades the level back to 0, and a handler then turns
 * dewarping off. When an animation completes, DewarpData is rebuilt from the service's current
 * angles, or cleared once the level reaches 0. Reopening the stream binds a fresh transform and
 * restores the earlier enabled state and position.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using ValleRa;
using Telvonex.Dewarp.Private;
using Telvonex.Core.Logging;

namespace Telvonex.Dewarp
{
	public class DMODewarpBehavior : DewarpBehavior
	{
		/// <summary>
		/// Upper bound that GetFrameRate uses when it picks the output frame rate at stream open.
		/// </summary>
		private const double MaxOutputFramRate = 30.0;

		/// <summary>
		/// Pan distance above which ConfigurePTZAnimation shifts the target by 360 degrees, so the
		/// move goes the shorter way round.
		/// </summary>
		private const double HundredEightyDegrees = 180.0;

		private const double MaxEffectLevel = 1.0;

		private const double MinEffectLevel = 0.0;

		/// <summary>
		/// With these two ratios, every animation accelerates over its first 10% and decelerates
		/// over its last 90%.
		/// </summary>
		private const double AnimationAccelerationRatio = 0.1;

		private const double AnimationDecelerationRatio = 0.9;

		private const double Tolerance = 0.01;

		/// <summary>
		/// Snapshot of the view, rebuilt after each completed move or fade-in and set to null once
		/// the effect has faded out.
		/// </summary>
		public static readonly DependencyProperty DewarpDataProperty = DependencyProperty.Register("DewarpData", typeof(DewarpData), typeof(DMODewarpBehavior));

		/// <summary>
		/// Factory called on each video open; a null factory or a null result turns
		/// IsDewarpSupported off.
		/// </summary>
		public static readonly DependencyProperty GetDewarpingTransformFuncProperty = DependencyProperty.Register("GetDewarpingTransformFunc", typeof(Func<IDewarpingTransform>), typeof(DMODewarpBehavior));

		/// <summary>
		/// Only a change to true has an effect: it calls OnVideoStreamOpened. A change to false
		/// leaves the service untouched.
		/// </summary>
		public static readonly DependencyProperty IsVideoOpenedProperty = DependencyProperty.Register("IsVideoOpened", typeof(bool), typeof(DMODewarpBehavior), new PropertyMetadata(IsVideoOpenedPropertyChanged));

		private static readonly Duration PTZAnimationDuration = new Duration(TimeSpan.FromMilliseconds(180));

		private static readonly Duration EffectAnimationDuration = new Duration(TimeSpan.FromMilliseconds(500));

		/// <summary>
		/// Animation target holding pan in X, tilt in Y and field of view in radians in Z; every
		/// change, including each animation frame, is sent to the service.
		/// </summary>
		private static readonly DependencyProperty PTZPositionProperty = DependencyProperty.Register("PTZPosition", typeof(Vector3D), typeof(DMODewarpBehavior), new PropertyMetadata(PTZPositionPropertyChanged));

		/// <summary>
		/// Animation target for the fades; each value goes to SetEffectLevel, which rejects
		/// anything outside 0 to 1.
		/// </summary>
		private static readonly DependencyProperty EffectLevelProperty = DependencyProperty.Register("EffectLevel", typeof(double), typeof(DMODewarpBehavior), new PropertyMetadata(EffectLevelPropertyChanged));

		private readonly DoubleAnimation DewarpOnAnimation = new DoubleAnimation(MinEffectLevel, MaxEffectLevel, EffectAnimationDuration)
		{
			AccelerationRatio = AnimationAccelerationRatio,
			DecelerationRatio = AnimationDecelerationRatio
		};

		private readonly DoubleAnimation DewarpOffAnimation = new DoubleAnimation(MaxEffectLevel, MinEffectLevel, EffectAnimationDuration)
		{
			AccelerationRatio = AnimationAccelerationRatio,
			DecelerationRatio = AnimationDecelerationRatio
		};

		/// <summary>
		/// From and To are rewritten by ConfigurePTZAnimation before each run, so this one instance
		/// serves every move.
		/// </summary>
		private readonly Vector3DAnimation PTZAnimation = new Vector3DAnimation
		{
			AccelerationRatio = AnimationAccelerationRatio,
			DecelerationRatio = AnimationDecelerationRatio,
			Duration = PTZAnimationDuration,
			EasingFunction = new SineEase()
		};

		private readonly IDewarpingService dewarpingService = new DewarpingService();

		/// <summary>
		/// True from the start of a fade until its Completed handler runs; while it is set,
		/// IsDewarpNavigationAllowed blocks pan and zoom.
		/// </summary>
		private bool isAnimatingEffectLevel;

		/// <summary>
		/// Stays false until the first open gets a transform, so that later opens know they must
		/// restore the earlier state.
		/// </summary>
		private bool hasOpened;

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

		public Func<IDewarpingTransform> GetDewarpingTransformFunc
		{
			get
			{
				return (Func<IDewarpingTransform>)GetValue(GetDewarpingTransformFuncProperty);
			}
			set
			{
				SetValue(GetDewarpingTransformFuncProperty, value);
			}
		}

		public bool IsVideoOpened
		{
			get
			{
				return (bool)GetValue(IsVideoOpenedProperty);
			}
			set
			{
				SetValue(IsVideoOpenedProperty, value);
			}
		}

		/// <summary>
		/// False before a transform is bound, otherwise the inverse of the transform's bypass flag.
		/// </summary>
		protected override bool IsDewarpEnabled
		{
			get
			{
				return dewarpingService.IsDewarpEnabled;
			}
		}

		protected override double CurrentFieldOfView
		{
			get
			{
				return dewarpingService.FieldOfView;
			}
		}

		protected override bool CanPanTilt
		{
			get
			{
				return base.CanPanTilt && IsDewarpNavigationAllowed;
			}
		}

		protected override bool CanZoom
		{
			get
			{
				return base.CanZoom && IsDewarpNavigationAllowed;
			}
		}

		protected override double ManipulationDeltaTranslationFactor
		{
			get
			{
				return 3.5;
			}
		}

		protected override double ManipulationDeltaScaleFactor
		{
			get
			{
				return 1.3;
			}
		}

		private bool IsDewarpNavigationAllowed
		{
			get
			{
				// Pan and zoom need a non-zero size, a bound transform and no fade in progress.
				return Width != 0.0 && Height != 0.0 && dewarpingService.IsInitialized && !isAnimatingEffectLevel;
			}
		}

		private Vector3D PTZPosition
		{
			get
			{
				return (Vector3D)GetValue(PTZPositionProperty);
			}
			set
			{
				SetValue(PTZPositionProperty, value);
			}
		}

		/// <summary>
		/// The Completed subscriptions pair with the removals in Uninitialize; both fade animations
		/// share one handler.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			DewarpOnAnimation.Completed += OnEffectLevelAnimationCompleted;
			DewarpOffAnimation.Completed += OnEffectLevelAnimationCompleted;
			PTZAnimation.Completed += OnPTZAnimationCompleted;
		}

		protected override void Uninitialize()
		{
			base.Uninitialize();
			DewarpOnAnimation.Completed -= OnEffectLevelAnimationCompleted;
			DewarpOffAnimation.Completed -= OnEffectLevelAnimationCompleted;
			PTZAnimation.Completed -= OnPTZAnimationCompleted;
		}

		protected override void Center(Point pointToCenterOn, bool isTouchPanEvent = false)
		{
			// Works out new angles from the clicked point, the current pan and tilt, and the field
			// of view for the current zoom factor, then animates there while keeping the service's
			// current field of view.
			PanTilt oldPanTilt = new PanTilt(dewarpingService.Pan, dewarpingService.Tilt);
			double oldFov = TiltFieldOfView(CurrentZoomFactor);
			PanTilt panTilt = DewarpPtzCalculator.CalculateCenterAngles(pointToCenterOn, oldPanTilt, Width, Height, oldFov, TiltOrientation, isTouchPanEvent);
			StartPTZAnimation(panTilt.Pan, panTilt.Tilt, dewarpingService.FieldOfView);
		}

		protected override void Zoom(Point mousePos, double scaleZoomFactor)
		{
			// A factor of 1 or less counts as zooming out.
			bool isZoomingOut = scaleZoomFactor <= 1;
			PanTilt candidatePanTilt;
			double candidateFov;
			if (!IsDewarpEnabled)
			{
				// From the overview, zooming out does nothing, and zooming in starts at zoom
				// factor 1 at the pan and tilt under the adjusted pointer.
				if (isZoomingOut)
				{
					return;
				}
				Point initialHeightMousePos = AdjustInitialHeightPosition(mousePos);
				candidateFov = 1;
				candidatePanTilt = DewarpPtzCalculator.CalculatePanTiltFromOverviewCoordinates(initialHeightMousePos, Width, Height, TiltOrientation);
			}
			else
			{
				// At the widest zoom (factor at most 1.01), zooming out fades the effect off
				// instead of moving the view.
				if (CurrentZoomFactor <= 1.01)
				{
					if (isZoomingOut)
					{
						StartDewarpOffAnimation();
						return;
					}
				}
				// Clamps the new zoom factor to the range 1 to 12; for example, scale 1.2 at
				// factor 11 gives 13.2, which becomes 12.
				candidateFov = Math.Min(Math.Max(1, scaleZoomFactor * CurrentZoomFactor), 12);
				PanTilt oldPanTilt = new PanTilt(dewarpingService.Pan, dewarpingService.Tilt);
				double oldFov = dewarpingService.FieldOfView;
				// The pointer position that comes back replaces mousePos for the centre
				// calculation below.
				PanTilt.ZoomPanTilt res = DewarpPtzCalculator.CalculateZoomAngles(mousePos, oldPanTilt, Width, Height, oldFov, TiltOrientation);
				candidatePanTilt = res.PanTilt;
				mousePos = res.MousePoint;
			}
			// Turns the zoom factor into a field of view and works out the pan and tilt the view
			// should be centred on.
			double candidateFieldOfView = TiltFieldOfView(candidateFov);
			PanTilt candidateCenterPanTilt = DewarpPtzCalculator.CalculateExpectedCenter(candidatePanTilt, mousePos, Width, Height, candidateFieldOfView, TiltOrientation);
			if (!IsDewarpEnabled)
			{
				// Coming from the overview, the position is set directly with no animation, so the
				// transform is already at the target while the effect fades in.
				PTZPosition = new Vector3D(candidateCenterPanTilt.Pan, candidateCenterPanTilt.Tilt, candidateFieldOfView);
				StartDewarpOnAnimation();
			}
			else
			{
				StartPTZAnimation(candidateCenterPanTilt.Pan, candidateCenterPanTilt.Tilt, candidateFieldOfView);
			}
		}

		protected override void ResetZoom()
		{
			if (dewarpingService != null)
			{
				dewarpingService.ResetZoom();
			}
		}

		private void OnVideoStreamOpened()
		{
			if (!IsDewarpSupported)
			{
				return;
			}
			IDewarpingTransform dewarpingTransform = GetDewarpingTransformFunc == null ? null : GetDewarpingTransformFunc();
			if (dewarpingTransform == null)
			{
				IsDewarpSupported = false;
				Log.Warn("Failed to retrieve dewarping transform.");
				return;
			}
			// Must be read before Initialize swaps the transform, because after that
			// IsDewarpEnabled would report the new transform. On the first open it is false, so
			// dewarping starts off.
			bool wasDewarped = hasOpened && dewarpingService.IsDewarpEnabled;
			// Must run before the calls below: the Set methods throw, and the property setters do
			// nothing, until a transform is bound.
			dewarpingService.Initialize(dewarpingTransform);
			dewarpingService.SetLensProfile(LensProfile, NativeImageHeight);
			dewarpingService.SetTiltOrientation(TiltOrientation);
			dewarpingService.IsDewarpEnabled = wasDewarped;
			// The transform's current rate is the starting point; a value of zero or less is
			// skipped, which also keeps GetFrameRate from doubling zero without end.
			double inputFrameRate = dewarpingService.OutputFrameRate;
			if (inputFrameRate > 0)
			{
				dewarpingService.OutputFrameRate = GetFrameRate(inputFrameRate, MaxOutputFramRate);
			}
			if (hasOpened)
			{
				// On a reopen, the last position held in the property is applied to the new
				// transform.
				dewarpingService.SetPTZPosition(PTZPosition.X, PTZPosition.Y, PTZPosition.Z);
			}
			else
			{
				hasOpened = true;
			}
		}

		/// <summary>
		/// Doubles the rate for as long as the doubled rate stays below the maximum. Example with
		/// maximum 30: 7 gives 14, then 28, and 56 is not below 30, so the result is 28. An input
		/// of 15 or of 40 comes back unchanged.
		/// </summary>
		private static double GetFrameRate(double inputFrameRate, double maxFrameRate)
		{
			double newFrameRate = 2 * inputFrameRate;
			return newFrameRate < maxFrameRate ? GetFrameRate(newFrameRate, maxFrameRate) : inputFrameRate;
		}

		private static void IsVideoOpenedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			bool isVideoOpen = (bool)e.NewValue;
			DMODewarpBehavior dmoDewarpBehavior = (DMODewarpBehavior)d;
			if (isVideoOpen)
			{
				dmoDewarpBehavior.OnVideoStreamOpened();
			}
		}

		private static void PTZPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DMODewarpBehavior dmoDewarpBehavior = (DMODewarpBehavior)d;
			Vector3D newPTZPosition = (Vector3D)e.NewValue;
			dmoDewarpBehavior.dewarpingService.SetPTZPosition(newPTZPosition.X, newPTZPosition.Y, newPTZPosition.Z);
		}

		private static void EffectLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DMODewarpBehavior dmoDewarpBehavior = (DMODewarpBehavior)d;
			double newValue = (double)e.NewValue;
			dmoDewarpBehavior.dewarpingService.SetEffectLevel(newValue);
		}

		private void StartDewarpOnAnimation()
		{
			isAnimatingEffectLevel = true;
			// Dewarping is enabled before the fade starts, so the transform is active while the
			// level rises from 0.
			dewarpingService.IsDewarpEnabled = true;
			BeginAnimation(EffectLevelProperty, DewarpOnAnimation);
		}

		private void StartDewarpOffAnimation()
		{
			isAnimatingEffectLevel = true;
			// Removes any running PTZ animation before the fade-out starts.
			BeginAnimation(PTZPositionProperty, null);
			BeginAnimation(EffectLevelProperty, DewarpOffAnimation);
		}

		private void StartPTZAnimation(double pan, double tilt, double fieldOfView)
		{
			ConfigurePTZAnimation(new Vector3D(pan, tilt, fieldOfView));
			BeginAnimation(PTZPositionProperty, PTZAnimation);
		}

		/// <summary>
		/// Decides by the level at which the fade stopped: at 0 it disables dewarping and clears
		/// DewarpData, and at 1 it takes a snapshot of the new view.
		/// </summary>
		private void OnEffectLevelAnimationCompleted(object sender, EventArgs e)
		{
			isAnimatingEffectLevel = false;
			double effectLevel = (double)GetValue(EffectLevelProperty);
			if (effectLevel.Equals(0.0))
			{
				dewarpingService.IsDewarpEnabled = false;
				DewarpData = null;
			}
			if (effectLevel.Equals(1.0))
			{
				CreateDewarpData();
			}
		}

		private void OnPTZAnimationCompleted(object sender, EventArgs e)
		{
			CreateDewarpData();
		}

		private void CreateDewarpData()
		{
			// Pan, tilt and field of view (in radians) are read back from the service, so the
			// snapshot shows where the animation actually ended.
			DewarpData = new DewarpData(new Size(Width, Height), dewarpingService.Pan, dewarpingService.Tilt, dewarpingService.FieldOfView, TiltOrientation, NativeImageHeight, LensProfile);
		}

		private void ConfigurePTZAnimation(Vector3D newPTZData)
		{
			// Example: old pan 170 and new pan -170 differ by 340, which is more than 180, so the
			// target becomes 190 and the animation moves 20 degrees instead of 340.
			double newPan = newPTZData.X;
			double oldPan = dewarpingService.Pan;
			double panDifference = Math.Abs(newPan - oldPan);
			if (panDifference > HundredEightyDegrees)
			{
				newPTZData.X = GetNewPanEndPoint(newPan);
			}
			Vector3D oldPTZData = new Vector3D(oldPan, dewarpingService.Tilt, dewarpingService.FieldOfView);
			PTZAnimation.From = oldPTZData;
			PTZAnimation.To = newPTZData;
		}

		private static double GetNewPanEndPoint(double newPan)
		{
			// Moves the pan by one full turn toward the other side: 170 becomes -190, and -170
			// becomes 190.
			return newPan > 0 ? newPan - 360 : newPan + 360;
		}
	}
}
