/*
 * Decodes the bytes through a memory stream that is read in full during EndInit, so the stream can
 * be disposed at once, and then freezes the bitmap. The max-quality mode keeps the source's pixel
 * format. A positive decodePixelHeight decodes at that height, keeping the aspect ratio; zero or
 * less decodes at full size.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// Decodes an encoded image (the JPEG of a frame) into a frozen bitmap.
    /// </summary>
    public class BitmapLoader : IBitmapLoader
    {
        public BitmapImage Load(byte[] image, bool useMaxQuality = true, int decodePixelHeight = 0)
        {
            Parameter.RequiresNotNull(image, nameof(image));

            var bitmap = new BitmapImage();
            using (var stream = new MemoryStream(image))
            {
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = useMaxQuality ? BitmapCreateOptions.PreservePixelFormat : BitmapCreateOptions.None;
                if (decodePixelHeight > 0)
                {
                    bitmap.DecodePixelHeight = decodePixelHeight;
                }

                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }

            bitmap.Freeze();
            return bitmap;
        }
    }
}
