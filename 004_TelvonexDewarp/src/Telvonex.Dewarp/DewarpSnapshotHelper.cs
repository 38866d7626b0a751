/*
 * Builds a still, dewarped copy of a bitmap. It first rescales the dewarp settings to the bitmap's
 * pixel height. It then copies the pixels into a 4-byte-per-pixel buffer and remaps them on a
 * background task through SoftwareDewarpService. The result is written into a new frozen Pbgra32
 * bitmap of the same size.
 */
namespace Telvonex.Dewarp
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    public class DewarpSnapshotHelper : IDewarpSnapshotHelper
    {
        private const int BytesPerPixel = 4;

        public async Task<BitmapSource> CreateDewarpedSnapshotAsync(DewarpData dewarpData, BitmapSource bitmap)
        {
            Parameter.RequiresNotNull(dewarpData, "dewarpData");
            Parameter.RequiresNotNull(bitmap, "bitmap");
            Log.Info("Start creating dewarped snapshot");
            // Scale factor is the bitmap height over the settings' image height, e.g. 1920 / 960 =
            // 2, so centre, size and related values match the pixel grid the software dewarp
            // indexes.
            dewarpData = dewarpData.GetScaledDewarpData(bitmap.PixelHeight / dewarpData.ImageSize.Height);
            
            var bitmapToDewarp = ImageToByte(bitmap);
            var dewarpedBytes = await SoftwareDewarpService.DewarpImageInSoftwareAsync(bitmapToDewarp, bitmap.PixelWidth, bitmap.PixelHeight, dewarpData);

            var dewarpedBitmap = new WriteableBitmap(bitmap.PixelWidth, bitmap.PixelHeight, 96, 96, PixelFormats.Pbgra32, null);
            // The stride is width × 4 with no row padding, the same layout ImageToByte produces
            // and the dewarp output keeps.
            dewarpedBitmap.WritePixels(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), dewarpedBytes, BytesPerPixel * bitmap.PixelWidth, 0);
            // Freezing makes the bitmap read-only, so it can be handed to other threads, such as
            // the UI thread, after the await.
            dewarpedBitmap.Freeze();

            Log.Info("Dewarped snapshot created");
            return dewarpedBitmap;
        }

        private static byte[] ImageToByte(BitmapSource imageSource)
        {
            // Buffer holds exactly width × height × 4 bytes, tightly packed row after row.
            var sourceData = new byte[imageSource.PixelWidth * imageSource.PixelHeight * BytesPerPixel];
            imageSource.CopyPixels(sourceData, BytesPerPixel * imageSource.PixelWidth, 0);
            return sourceData;
        }
    }
}
