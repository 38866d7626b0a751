/*
 * Holds one dewarped view for rendering: pan, tilt, field of view in radians with its tangent,
 * rotation angles and an angular offset chosen by the mount orientation, and the image centre. The
 * lens profile is rescaled from the native pixel height to the displayed height.
 * GetScaledDewarpData makes a copy of the view for a target of a different size.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Telvonex.Dewarp
{
	public class DewarpData
	{
		public Size ImageSize
		{
			get;
			private set;
		}

		public double Pan
		{
			get;
			private set;
		}

		public double Tilt
		{
			get;
			private set;
		}

		public Vector3D RotationData
		{
			get;
			private set;
		}

		public Point ImageCenter
		{
			get;
			private set;
		}

		public double LambdaOffset
		{
			get;
			private set;
		}

		public double FieldOfView
		{
			get;
			private set;
		}

		public double TangentOfFieldOfView
		{
			get;
			private set;
		}

		public Vector3D LensProfile
		{
			get;
			private set;
		}

		public DewarpData(Size imageSize, double pan, double tilt, double fieldOfView, TiltOrientation tiltOrientation, int nativeImageHeight, Vector3D lensProfile)
		{
			// Math.Tan takes radians, so fieldOfView must already be in radians, as
			// DewarpingService.FieldOfView returns it.
			TangentOfFieldOfView = Math.Tan(fieldOfView);
			FieldOfView = fieldOfView;
			LambdaOffset = GetLambdaOffset(tiltOrientation);
			RotationData = GetRotationData(pan, tilt, tiltOrientation);
			ImageSize = imageSize;
			Pan = pan;
			Tilt = tilt;
			ImageCenter = new Point(imageSize.Width / 2.0, imageSize.Height / 2.0);
			// Example: a display height of 540 with a native height of 1080 gives a scale of 0.5,
			// which halves each lens profile component.
			double scale = imageSize.Height / nativeImageHeight;
			LensProfile = new Vector3D(lensProfile.X * scale, lensProfile.Y * scale, lensProfile.Z * scale);
		}

		public DewarpData GetScaledDewarpData(double factor)
		{
			// The clone keeps the angles and orientation values; only the size-dependent fields
			// are recomputed. Example: factor 2 on 800x600 gives 1600x1200 with its centre at
			// (800, 600).
			DewarpData scaled = (DewarpData)MemberwiseClone();
			scaled.ImageSize = new Size(ImageSize.Width * factor, ImageSize.Height * factor);
			scaled.ImageCenter = new Point(scaled.ImageSize.Width / 2.0, scaled.ImageSize.Height / 2.0);
			scaled.LensProfile = LensProfile * factor;
			return scaled;
		}

		private static double DegToRad(double degree)
		{
			return Math.PI * degree / 180.0;
		}

		/// <summary>
		/// Returns angles in radians. Ceiling gives (0, -(tilt+90), pan+90) and Desk gives (0,
		/// -(tilt-90), -pan-90); Wall and any other value give (-tilt, pan, 0). Example: Ceiling
		/// with tilt -90 and pan 0 gives (0, 0, pi/2).
		/// </summary>
		private static Vector3D GetRotationData(double pan, double tilt, TiltOrientation tiltOrientation)
		{
			switch (tiltOrientation)
			{
			case TiltOrientation.Ceiling:
			{
				int ceiling = 90;
				return new Vector3D(0.0, DegToRad(0.0 - (tilt + (double)ceiling)), DegToRad(pan + (double)ceiling));
			}
			case TiltOrientation.Desk:
			{
				int desk = -90;
				return new Vector3D(0.0, DegToRad(0.0 - (tilt + (double)desk)), DegToRad(0.0 - pan + (double)desk));
			}
			default:
				return new Vector3D(DegToRad(0.0 - tilt), DegToRad(pan), 0.0);
			}
		}

		private static double GetLambdaOffset(TiltOrientation tiltOrientation)
		{
			// Wall gives pi; every other orientation gives pi/2.
			if (tiltOrientation != TiltOrientation.Wall)
			{
				return Math.PI / 2.0;
			}
			return Math.PI;
		}
	}
}
