/*
 * Turns screen positions into pan/tilt angles for a fisheye view, working in degrees at its edges
 * and radians inside. One path maps a click on the round overview image straight to angles, by
 * mount orientation. The other path treats the dewarped view as a pinhole camera with a given
 * vertical half field of view, casts a ray through the pointer, rotates it by the current tilt and
 * reads off new pan and tilt. The centre, zoom and expected-centre helpers build on that path and
 * pass their results through AdjustPanTiltToLimits.
 */
namespace Telvonex.Dewarp.Private
{
    using System;
    using System.Windows;
    using System.Windows.Media.Media3D;

    internal static class DewarpPtzCalculator
    {
        private const double DegreesToRadians = Math.PI / 180;
        private const double RadiansToDegrees = 180 / Math.PI;
        private const double Epsilon = 0.000001;

        /// <summary>
        /// The overview circle is taken as a square of side height centred horizontally, and is
        /// mapped to [-0.5, 0.5] on both axes with y up. E.g. width 200, height 100: point (100,
        /// 50) gives (0, 0), and point (50, 50) gives (-0.5, 0).
        /// </summary>
        public static PanTilt CalculatePanTiltFromOverviewCoordinates(Point mouseCoordinates, double width, double height, TiltOrientation tiltOrientation)
        {
            var halfHeight = height / 2;
            var al = halfHeight / width;
            var aa = halfHeight / height;
            
            var normalizedXPos = mouseCoordinates.X / width - (1 - 2 * al) / 2;
            var normalizedYPos = mouseCoordinates.Y / height - (1 - 2 * aa) / 2;
            
            normalizedXPos = normalizedXPos / (2 * al) - 0.5;
            normalizedYPos = 0.5 - normalizedYPos / (2 * aa);

            // Wall mounts map linearly, so the circle edge at ±0.5 becomes ±90 degrees of pan or
            // tilt.
            if (tiltOrientation == TiltOrientation.Wall)
            {
                var wallTilt = 180 * normalizedYPos;
                var wallPan = 180 * normalizedXPos;
                return AdjustPanTiltToLimits(wallPan, wallTilt, tiltOrientation);
            }

            // Pan is measured from the polar angle of the point. The -270 base for the lower-left
            // quadrant keeps the result near range, e.g. (-0.1, -0.1): atan2 = -135°, pan = -270 +
            // 135 = -135 instead of 225.
            double pan = normalizedXPos < 0 && normalizedYPos < 0 ? -270 : 90;
            pan -= RadiansToDegrees * Math.Atan2(normalizedYPos, normalizedXPos);
            
            // Tilt follows distance r from the centre: r = 0 gives -90 (straight down for a
            // ceiling mount), and r = 0.5 gives 0 (horizon).
            var tilt = -180 * (0.5 - Math.Sqrt(normalizedYPos * normalizedYPos + normalizedXPos * normalizedXPos));

            // A desk mount looks up, so both angles are mirrored.
            if (tiltOrientation == TiltOrientation.Desk)
            {
                pan = -pan;
                tilt = -tilt;
            }

            tilt = CompensateTiltAngle(tilt, tiltOrientation);

            return AdjustPanTiltToLimits(pan, tilt, tiltOrientation);
        }

        public static PanTilt CalculatePanTiltAngles(Point mousePoint, PanTilt currentPanTilt, double width, double height, double tiltFieldOfView)
        {
            // Gives -1..1 on each axis with the view centre at 0 and y pointing up.
            var normalizedMouseCoord = NormalizeMousePosition(mousePoint, width, height);
            
            double previousTilt;
            // A tilt beyond ±90 means the view has gone over the pole. The pointer offset is
            // inverted and the tilt folded back, e.g. 120 → 60° and -120 → -60°, so the
            // trigonometry below stays in [-90, 90].
            if (Math.Abs(currentPanTilt.Tilt) > 90)
            {
                normalizedMouseCoord.X = -normalizedMouseCoord.X;
                normalizedMouseCoord.Y = -normalizedMouseCoord.Y;

                previousTilt = currentPanTilt.Tilt > 90 ? (180 - currentPanTilt.Tilt) * DegreesToRadians : (-180 - currentPanTilt.Tilt) * DegreesToRadians;
            }
            else
            {
                previousTilt = currentPanTilt.Tilt * DegreesToRadians;
            }

            var tiltCosine = Math.Cos(previousTilt);
            var tiltSine = Math.Sin(previousTilt);

            // tiltFieldOfView is half the vertical angle in radians. E.g. π/4 with height/width
            // 0.5 gives vertical π/2 and horizontal 2·atan(1 / 0.5) ≈ 2.214 rad.
            var horizontalFieldOfView = GetHorizontalFieldOfView(tiltFieldOfView, height / width);
            var verticalFieldOfView = GetVerticalFieldOfView(tiltFieldOfView);

            var horizontalPlaneDistance = Math.Tan(horizontalFieldOfView / 2);
            var verticalPlaneDistance = Math.Tan(verticalFieldOfView / 2);

            var horizontalDistanceSquared = (normalizedMouseCoord.X * horizontalPlaneDistance) * (normalizedMouseCoord.X * horizontalPlaneDistance);
            var verticalDistanceSquared = (normalizedMouseCoord.Y * verticalPlaneDistance) * (normalizedMouseCoord.Y * verticalPlaneDistance);
            
            // Reciprocal length of the ray (1, x·tanH, y·tanV), used to normalise it.
            var theta = 1 / Math.Sqrt(1 + horizontalDistanceSquared + verticalDistanceSquared);
            
            // Ray rotated by the previous tilt: y is forward, x is sideways and z is up.
            var y = tiltCosine - normalizedMouseCoord.Y * verticalPlaneDistance * tiltSine;
            var x = normalizedMouseCoord.X * horizontalPlaneDistance;
            var z = tiltSine + normalizedMouseCoord.Y * verticalPlaneDistance * tiltCosine;

            // Rounding can push theta·z slightly past ±1, which would make Asin return NaN.
            var tilt = RadiansToDegrees * Math.Asin(AdjustToArcSinLimits(theta * z));
            var deltaPan = GetDeltaPan(tilt, theta, y, x);
            var pan = deltaPan + currentPanTilt.Pan;

            // The pan is not wrapped here; callers that need a range pass it through
            // AdjustPanTiltToLimits.
            return new PanTilt(pan, MapBackToOriginalCoordinateSystem(currentPanTilt.Tilt, tilt, y, z));
        }

        public static PanTilt CalculateCenterAngles(Point mousePoint, PanTilt currentPanTilt, double width, double height, double tiltFieldOfView, TiltOrientation tiltOrientation, bool isTouchPanEvent = false)
        {
            var centerCalc = CalculatePanTiltAngles(mousePoint, currentPanTilt, width, height, tiltFieldOfView);

            return AdjustPanTiltToLimits(centerCalc.Pan, centerCalc.Tilt, tiltOrientation, isTouchPanEvent);
        }

        public static PanTilt.ZoomPanTilt CalculateZoomAngles(Point mousePoint, PanTilt currentPanTilt, double width, double height, double tiltFieldOfView, TiltOrientation tiltOrientation)
        {
            var zoomCalc = CalculatePanTiltAngles(mousePoint, currentPanTilt, width, height, tiltFieldOfView);

            // When the pointer target would give a tilt beyond ±80 or swing pan by more than 75
            // degrees, the zoom keeps the current view centre. The returned point tells the caller
            // which point was used.
            if (Math.Abs(zoomCalc.Tilt) > 80 || Math.Abs(zoomCalc.Pan - currentPanTilt.Pan) > 75)
            {
                var center = new Point(width / 2, height / 2);
                var panTilt = CalculateCenterAngles(center, currentPanTilt, width, height, tiltFieldOfView, tiltOrientation);

                return new PanTilt.ZoomPanTilt(panTilt, center);
            }

            return new PanTilt.ZoomPanTilt(zoomCalc, mousePoint);
        }

        /// <summary>
        /// Inverse of the zoom step: given the pan/tilt that should sit under mousePoint, it
        /// estimates the pan/tilt the view centre needs.
        /// </summary>
        public static PanTilt CalculateExpectedCenter(PanTilt mousePosPanTilt, Point mousePoint, double width, double height, double tiltFieldOfView, TiltOrientation tiltOrientation)
        {
            var tilt1 = mousePosPanTilt.Tilt * DegreesToRadians;
            var normalizedMouseCoord = NormalizeMousePosition(mousePoint, width, height);
            double horizontalFieldOfView = GetHorizontalFieldOfView(tiltFieldOfView, height / width);
            double verticalFieldOfView = GetVerticalFieldOfView(tiltFieldOfView);

            var result = PanTiltToPoint(tilt1, verticalFieldOfView, horizontalFieldOfView, normalizedMouseCoord);

            var centerTilt = GetAssumedCenterTilt(result.Point.Z, normalizedMouseCoord.Y, result.TanNz);
            // The point is stored as (forward, sideways, up), so X and Y here are forward and
            // sideways. This is the same (a, b) order CalculatePanTiltAngles passes, with the sign
            // reversed because the offset is removed rather than added.
            var deltaPan = -GetDeltaPan(mousePosPanTilt.Tilt, result.Theta, result.Point.X, result.Point.Y);
            var pan = deltaPan + mousePosPanTilt.Pan;

            return AdjustPanTiltToLimits(pan, centerTilt * RadiansToDegrees, tiltOrientation);
        }

        /// <summary>
        /// Pushes tilt away from the horizon while keeping ±90 fixed: desk positive tilt becomes
        /// 0.9·t + 9 (10 → 18, 90 → 90), and other mounts' negative tilt becomes 0.9·t - 9 (-10 →
        /// -18). Wall input never reaches here.
        /// </summary>
        private static double CompensateTiltAngle(double tilt, TiltOrientation tiltOrientation)
        {
            if (tiltOrientation == TiltOrientation.Desk)
            {
                if (tilt > 0)
                { 
                    return tilt + -0.1 * tilt + 9;
                }
            }
            else if (tilt < 0)
            {
                return tilt + -0.1 * tilt - 9;
            }

            return tilt;
        }

        /// <summary>
        /// Wraps only once: 190 → -170 and -200 → 160.
        /// </summary>
        private static double AdjustPanToLimits(double newPan)
        {
            if (newPan > 180)
            {
                return newPan - 360;
            }

            return newPan < -180 ? newPan + 360 : newPan;
        }

        private static Point NormalizeMousePosition(Point mousePoint, double width, double height)
        {
            // E.g. width 200, height 100: (150, 25) → (0.5, 0.5).
            return new Point((mousePoint.X / width - 0.5) * 2, (0.5 - mousePoint.Y / height) * 2);
        }

        /// <summary>
        /// Solves for the centre tilt that puts height c on the ray through the normalised vertical
        /// offset qz, where tanNz is tan of half the vertical field of view.
        /// </summary>
        private static double GetAssumedCenterTilt(double c, double qz, double tanNz)
        {
            var n = Math.Sqrt(1 + qz * qz * tanNz * tanNz);
            return Math.Asin(AdjustToArcSinLimits(c / n)) - Math.Asin(qz * tanNz / n);
        }

        private static double GetVerticalFieldOfView(double tiltFieldOfView)
        {
            return 2 * tiltFieldOfView;
        }

        private static double GetHorizontalFieldOfView(double tiltFieldOfView, double aspectRatio)
        {
            return 2 * Math.Atan(Math.Tan(tiltFieldOfView) / aspectRatio);
        }

        /// <summary>
        /// Wall mounts fold tilt past ±90 back and shift pan by 90 (pan 30, tilt 100 → pan -60,
        /// tilt 80), then clamp both to ±90. Touch pans only clamp tilt, to [-80, 0] for ceiling
        /// and [0, 80] for desk. Otherwise tilt folds with a 180 pan shift, then ceiling is kept ≤
        /// 0 and desk ≥ 0. NotApplicable keeps either sign.
        /// </summary>
        private static PanTilt AdjustPanTiltToLimits(double pan, double tilt, TiltOrientation tiltOrientation, bool isTouchPanEvent = false)
        {
            pan = AdjustPanToLimits(pan);

            if (tiltOrientation == TiltOrientation.Wall)
            {
                if (tilt > 90 || tilt < -90)
                {
                    pan = pan < 0 ? pan + 90 : pan - 90;
                    var len = Math.Abs(tilt) - 90;
                    tilt = tilt > 90 ? 90 - len : -90 + len;
                }

                pan = Math.Min(90, pan);
                pan = Math.Max(-90, pan);
                tilt = Math.Min(90, tilt);
                tilt = Math.Max(-90, tilt);

                return new PanTilt(pan, tilt);
            }

            if (isTouchPanEvent)
            {
                if (tiltOrientation == TiltOrientation.Ceiling)
                {
                    tilt = Math.Min(0, Math.Max(-80, tilt));
                }

                if (tiltOrientation == TiltOrientation.Desk)
                {
                    tilt = Math.Max(0, Math.Min(80, tilt));
                }

                return new PanTilt(pan, tilt);
            }

            if (tilt > 90 || tilt < -90)
            {
                pan = pan < 0 ? pan + 180 : pan - 180;
                var len = Math.Abs(tilt) - 90;
                tilt = tilt > 90 ? 90 - len : -90 + len;
            }

            if (tiltOrientation == TiltOrientation.Ceiling)
            {
                tilt = Math.Min(0, tilt);
            }

            if (tiltOrientation == TiltOrientation.Desk)
            {
                tilt = Math.Max(0, tilt);
            }

            return new PanTilt(pan, tilt);
        }

        /// <summary>
        /// At tilt ±90 the pan is undefined, so no change is returned. Otherwise the sideways part
        /// b, scaled by t and divided by cos(tilt), goes through Asin, saturating at ±90. The sign
        /// is flipped when the forward part a is negative.
        /// </summary>
        private static double GetDeltaPan(double calculatedTiltAngle, double t, double a, double b)
        {
            if (Math.Abs(Math.Abs(calculatedTiltAngle) - 90) < Epsilon)
            {
                return 0;
            }

            double deltaPan;
            var cosinus = Math.Cos(DegreesToRadians * calculatedTiltAngle);
            var arcSinParam = t * b / cosinus;
            if (arcSinParam >= 1)
            {
                deltaPan = 90;
            }
            else if (arcSinParam <= -1)
            {
                deltaPan = -90;
            }
            else
            {
                var arc = Math.Asin(arcSinParam);
                deltaPan = arc * RadiansToDegrees;
            }

            var newPan = a >= 0 ? deltaPan : -deltaPan;

            return newPan;
        }

        /// <summary>
        /// A result whose forward component agrees with the current side of the pole is kept.
        /// Otherwise it is reflected over the pole (70 → 110, -70 → -110), then moved by 360 when
        /// the up component c disagrees with the sign of the current tilt.
        /// </summary>
        private static double MapBackToOriginalCoordinateSystem(double currentTilt, double calculatedTiltAngle, double a, double c)
        {            
            if ((Math.Abs(currentTilt) <= 90 && a >= 0) || (Math.Abs(currentTilt) > 90 && a < 0))
            {
                return calculatedTiltAngle;
            }

            calculatedTiltAngle = calculatedTiltAngle >= 0 ? 180 - calculatedTiltAngle : -180 - calculatedTiltAngle;

            if (currentTilt > 0 && c < 0)
            {
                calculatedTiltAngle += 360;
            }
            else if (currentTilt < 0 && c >= 0)
            {
                calculatedTiltAngle -= 360;
            }

            return calculatedTiltAngle;
        }

        private static double AdjustToArcSinLimits(double value)
        {
            return Math.Max(-1, Math.Min(1, value));
        }

        /// <summary>
        /// Tilt is in radians here. It returns the ray as (forward, sideways, up), together with
        /// its normalising factor and the vertical plane distance.
        /// </summary>
        private static CartesianHelper PanTiltToPoint(double tilt, double verticalFieldOfView, double horizontalFieldOfView, Point normalizedPos)
        {
            double horizontalPlaneDistance = Math.Tan(horizontalFieldOfView / 2);
            double verticalPlaneDistance = Math.Tan(verticalFieldOfView / 2);

            var horizontalDistanceSquared = (normalizedPos.X * horizontalPlaneDistance) * (normalizedPos.X * horizontalPlaneDistance);
            var verticalDistanceSquared = (normalizedPos.Y * verticalPlaneDistance) * (normalizedPos.Y * verticalPlaneDistance);

            var theta = 1 / Math.Sqrt(1 + horizontalDistanceSquared + verticalDistanceSquared);

            var y = Math.Cos(tilt) - normalizedPos.Y * verticalPlaneDistance * Math.Sin(tilt);
            var x = normalizedPos.X * horizontalPlaneDistance;
            var z = Math.Sin(tilt) / theta;

            var coord = new Point3D(y, x, z);

            return new CartesianHelper(coord, theta, verticalPlaneDistance);
        }

        /// <summary>
        /// Carries a ray point, its normalising factor and tan of half the vertical field of view
        /// from PanTiltToPoint to CalculateExpectedCenter.
        /// </summary>
        internal class CartesianHelper
        {
            public CartesianHelper(Point3D coord, double theta, double tanNz)
            {
                Point = coord;
                Theta = theta;
                TanNz = tanNz;
            }

            public Point3D Point { get; private set; }
            public double Theta { get; private set; }
            public double TanNz { get; private set; }
        }
    }
}
