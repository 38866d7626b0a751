/*
 * Dewarps a 4-byte-per-pixel image on the CPU by inverse mapping. For each output pixel it finds
 * the ray from the output centre, rotates it by the dewarp rotation and projects it through the
 * lens polynomial onto the fisheye source. The nearest source pixel is copied, and a fixed value
 * is written when the point falls outside the source. Rows run in parallel on a background task,
 * and the output has the same size as the input.
 */
namespace Telvonex.Dewarp
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    internal static class SoftwareDewarpService
    {
        private const int Bpp = 4;
        /// <summary>
        /// Four bytes copied into every output pixel whose source point lies outside the image.
        /// </summary>
        private static readonly byte[] BlackPixel = { 0, 0, 0, 1 };

        public static Task<byte[]> DewarpImageInSoftwareAsync(byte[] bitmapToDewarp, int pixelWidth, int pixelHeight, DewarpData dewarpData)
        {
            Parameter.RequiresNotNull(dewarpData, "dewarpData");

            return TaskEx.Run(() =>
            {
                Log.Info("Start dewarp an image in software");
                var dewarpedBitmap = new byte[pixelHeight * pixelWidth * Bpp];

                // Each row writes only its own slice of the output, so rows can run concurrently
                // without locking.
                Parallel.For(0, pixelHeight, y =>
                {
                    for (var x = 0; x < pixelWidth; x++)
                    {
                        var dewarpedPoint = GetDewarpedPoint(x, y, dewarpData);
                        var index = (pixelWidth * y + x) * Bpp;

                        if (dewarpedPoint != null)
                        {
                            // Coordinates are truncated, not interpolated. Bounds were checked
                            // against dewarpData.ImageSize, so that size must match pixelWidth and
                            // pixelHeight; DewarpSnapshotHelper scales it to the bitmap first.
                            var sourceIndex = (int)(dewarpedPoint.Value.Y * pixelWidth + dewarpedPoint.Value.X) * Bpp;
                            Buffer.BlockCopy(bitmapToDewarp, sourceIndex, dewarpedBitmap, index, Bpp);
                        }
                        else
                        {
                            Buffer.BlockCopy(BlackPixel, 0, dewarpedBitmap, index, Bpp);
                        }
                    }
                });

                Log.Info("Finished dewarping image in software");
                return dewarpedBitmap;
            });
        }

        private static Point? GetDewarpedPoint(int x, int y, DewarpData dewarpData)
        {
            // Offset of the output pixel from the output image centre.
            var sep = new Point(x - dewarpData.ImageSize.Width * 0.5, y - dewarpData.ImageSize.Height * 0.5);
            var theta = CalculateTheta(sep, dewarpData);
            // Azimuth of the pixel around the centre, shifted by the lambda offset, with x
            // mirrored.
            var lambda = dewarpData.LambdaOffset - Math.Atan2(sep.Y, -sep.X);

            // The returned Point carries angles, X as the polar angle and Y as the azimuth, not
            // pixel coordinates.
            var newCoords = CalculateRotation(theta, lambda, dewarpData);
            theta = newCoords.X;
            lambda = newCoords.Y;

            // Distance from the fisheye centre, in pixels, for that polar angle.
            var lensRadius = GetLensRadiusProfile(theta, dewarpData);
            
            var xCoordinate = dewarpData.ImageCenter.X + lensRadius * Math.Cos(lambda);
            var yCoordinate = dewarpData.ImageCenter.Y + lensRadius * Math.Sin(lambda);

            var xCoord = (int)xCoordinate;
            var yCoord = (int)yCoordinate;

            if (xCoord >= dewarpData.ImageSize.Width || yCoord >= dewarpData.ImageSize.Height || xCoord < 0 || yCoord < 0)
            {
                return null;
            }

            return new Point(xCoord, yCoord);
        }

        /// <summary>
        /// A pixel half the image height from the centre maps to atan(TangentOfFieldOfView), e.g.
        /// tangent 1 gives π/4; a smaller tangent means a narrower, zoomed-in view.
        /// </summary>
        private static double CalculateTheta(Point sep, DewarpData dewarpData)
        {
            var c = new Point(sep.X * sep.X, sep.Y * sep.Y);
            var radius = Math.Sqrt(c.X + c.Y);
            return Math.Atan(radius / (dewarpData.ImageSize.Height * 0.5) * dewarpData.TangentOfFieldOfView);
        }

        /// <summary>
        /// Cubic with no constant term, so θ = 0 lands exactly on ImageCenter.
        /// </summary>
        private static double GetLensRadiusProfile(double theta, DewarpData dewarpData)
        {
            return dewarpData.LensProfile.X * (theta * theta * theta) + dewarpData.LensProfile.Y * (theta * theta) + dewarpData.LensProfile.Z * theta;
        }

        /// <summary>
        /// Turns the angles into a unit vector, rotates it about the x axis by RotationData.X and
        /// about the y axis by RotationData.Y (each skipped when 0), then reads angles back and
        /// adds RotationData.Z to the azimuth as pan.
        /// </summary>
        private static Point CalculateRotation(double theta, double lambda, DewarpData dewarpData)
        {
            var x1 = Math.Sin(theta) * Math.Cos(lambda);
            var y1 = Math.Sin(theta) * Math.Sin(lambda);
            var z1 = Math.Cos(theta);

            if (dewarpData.RotationData.X != 0)
            {
                var x2 = y1 * Math.Cos(dewarpData.RotationData.X) + z1 * Math.Sin(dewarpData.RotationData.X);
                var z2 = z1 * Math.Cos(dewarpData.RotationData.X) - y1 * Math.Sin(dewarpData.RotationData.X);

                y1 = x2;
                z1 = z2;
            }

            if (dewarpData.RotationData.Y != 0)
            {
                var x2 = x1 * Math.Cos(dewarpData.RotationData.Y) + z1 * Math.Sin(dewarpData.RotationData.Y);
                var z2 = z1 * Math.Cos(dewarpData.RotationData.Y) - x1 * Math.Sin(dewarpData.RotationData.Y);

                x1 = x2;
                z1 = z2;
            }

            var theta2 = Math.Acos(z1);
            var lambda2 = Math.Atan2(y1, x1) + dewarpData.RotationData.Z;

            return new Point(theta2, lambda2);
        }
    }
}
