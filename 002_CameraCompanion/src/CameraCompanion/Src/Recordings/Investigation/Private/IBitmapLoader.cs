/*
 * Decodes image bytes into a BitmapImage, with an optional max-quality flag and decode pixel
 * height.
 */
using System.Windows.Media.Imaging;

namespace CameraCompanion.Recordings.Investigation.Private
{
    internal interface IBitmapLoader
    {
        BitmapImage Load(byte[] image, bool useMaxQuality = true, int decodePixelHeight = 0);
    }
}
