using System.Windows.Media.Imaging;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// Bitmap loader interface.
    /// </summary>
    public interface IBitmapLoader
    {
        /// <summary>
        /// Loads the specified image as <see cref="BitmapSource"/>.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="useMaxQuality">Flags whether to use maximum quality when loading bitmap.</param>
        /// <param name="decodePixelHeight">The decoding pixel height.</param>
        /// <returns>The <see cref="BitmapSource"/>.</returns>
        BitmapImage Load(byte[] image, bool useMaxQuality = true, int decodePixelHeight = 0);
    }
}
