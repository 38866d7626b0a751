/*
 * Puts a guard around one dewarping transform. Until Initialize binds a transform, the getters
 * return 0 or false, the property setters do nothing and the Set methods throw
 * InvalidOperationException. Field of view is in radians for callers and in degrees for the
 * transform, so it is converted each way. Lens profiles are divided by the native image height
 * before they are passed on, and the enabled flag is the inverse of the transform's bypass flag.
 * Calling Initialize again replaces the bound transform.
 */
using ValleRa;
using Telvonex.Core.Contracts;
using System;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using Telvonex.Core.Logging;

namespace Telvonex.Dewarp.Private
{
	internal class DewarpingService : IDewarpingService
	{
		/// <summary>
		/// Null until Initialize runs; each call to Initialize replaces it.
		/// </summary>
		private IDewarpingTransform dewarpingTransform;

		public double Pan
		{
			get
			{
				if (!IsInitialized)
				{
					return 0;
				}
				return dewarpingTransform.Pan;
			}
		}

		public double Tilt
		{
			get
			{
				if (!IsInitialized)
				{
					return 0;
				}
				return dewarpingTransform.Tilt;
			}
		}

		public double FieldOfView
		{
			get
			{
				if (!IsInitialized)
				{
					return 0;
				}
				// Converts the transform's degrees to radians, for example 90 becomes pi/2.
				return DegToRad(dewarpingTransform.FieldOfView);
			}
		}

		public bool IsInitialized
		{
			get
			{
				return dewarpingTransform != null;
			}
		}

		public bool IsDewarpEnabled
		{
			get
			{
				return IsInitialized && !dewarpingTransform.Bypass;
			}
			set
			{
				if (IsInitialized)
				{
					// Enabling clears bypass and disabling sets it; before Initialize, the value
					// is dropped without a log.
					dewarpingTransform.Bypass = !value;
					Log.Info("IsDewarpEnabled set to {0}", value);
				}
			}
		}

		public double OutputFrameRate
		{
			get
			{
				if (!IsInitialized)
				{
					return 0;
				}
				return dewarpingTransform.OutputFrameRate;
			}
			set
			{
				if (IsInitialized)
				{
					dewarpingTransform.OutputFrameRate = value;
					Log.Debug("Output frame rate set to {0}", value);
				}
			}
		}

		public void Initialize(IDewarpingTransform newDewarpingTransform)
		{
			// A null transform is rejected; otherwise it replaces any earlier one.
			Parameter.RequiresNotNull(newDewarpingTransform);
			dewarpingTransform = newDewarpingTransform;
		}

		public void SetPTZPosition(double pan, double tilt, double fieldOfView)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Dewarping service has not been initialized.");
			}
			// Converts the radians back to degrees for the transform, for example pi/2 becomes 90.
			dewarpingTransform.SetPTZPosition(pan, tilt, RadToDeg(fieldOfView), false);
			Log.Debug("PTZ position set to {0}, {1} and {2}.", pan, tilt, fieldOfView);
		}

		public void SetLensProfile(Vector3D lensProfile, int nativeImageHeight)
		{
			// The height is checked before the initialization check, so a height of zero or less
			// fails even before a transform is bound.
			Parameter.Requires(nativeImageHeight > 0, "The native image height must be greater than 0.");
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Dewarping service has not been initialized.");
			}
			// Each component is divided by the native height; with a height of 1000, each one
			// becomes a thousandth of its value.
			Vector3D normalizedLensProfile = lensProfile / nativeImageHeight;
			double[] dewarpLensProfile = new double[3]
			{
				normalizedLensProfile.X,
				normalizedLensProfile.Y,
				normalizedLensProfile.Z
			};
			dewarpingTransform.LensProfile = dewarpLensProfile;
			Log.Debug("Lens profile set to {0}.", lensProfile);
		}

		public void SetTiltOrientation(TiltOrientation tiltOrientation)
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Dewarping service has not been initialized.");
			}
			switch (tiltOrientation)
			{
			case TiltOrientation.Wall:
				dewarpingTransform.TiltOrientation = MediaTilt.MediaTilt_Wall;
				break;
			case TiltOrientation.Ceiling:
				dewarpingTransform.TiltOrientation = MediaTilt.MediaTilt_Ceiling;
				break;
			case TiltOrientation.Desk:
				dewarpingTransform.TiltOrientation = MediaTilt.MediaTilt_Desk;
				break;
			// NotApplicable leaves the transform's orientation unchanged and skips the debug log
			// below.
			case TiltOrientation.NotApplicable:
				Log.Warn("This service shouldn't be used if tilt orientation isn't applicable");
				return;
			default:
				// Any number that is not a declared TiltOrientation value throws.
				throw new InvalidEnumArgumentException("tiltOrientation", (int)tiltOrientation, typeof(TiltOrientation));
			}
			Log.Debug("Tilt orientation set to {0}.", tiltOrientation);
		}

		public void SetEffectLevel(double level)
		{
			// The range is checked before the initialization check, so a level outside 0 to 1
			// fails before anything else is looked at.
			Parameter.Requires(level >= 0.0 && level <= 1.0, "The effect level should be between 0 and 1.");
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Dewarping service has not been initialized.");
			}
			dewarpingTransform.EffectLevel = level;
			Log.Debug("Effect level set to {0}", level);
		}

		public void ResetZoom()
		{
			// Only turns dewarping off; the transform keeps its pan, tilt and field of view.
			IsDewarpEnabled = false;
		}

		private static double DegToRad(double angle)
		{
			return angle * Math.PI / 180.0;
		}

		private static double RadToDeg(double angle)
		{
			return angle * 180.0 / Math.PI;
		}
	}
}
