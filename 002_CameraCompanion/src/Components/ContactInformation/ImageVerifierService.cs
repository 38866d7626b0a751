using System;
using System.IO;
using System.Windows.Media.Imaging;
using Telvonex.Core.Logging;
using CameraCompanion.Services.Components.ContactInformation;

namespace CameraCompanion.Components.ContactInformation
{
    /// <summary>
    /// A service for verifying image files used for contact information.
    /// </summary>
    public class ImageVerifierService : IImageVerifierService
    {
        /// <summary>
        /// Checks if a file is an image.
        /// </summary>
        /// <param name="filePath">The path to the file one wants to verify.</param>
        /// <returns>True if the file exists as an image supported by the Windows Presentation Framework, false otherwise.</returns>
        public bool IsImageFile(string filePath)
        {
            try
            {
                // A null, empty or missing path returns false without logging anything.
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    // The whole file is copied into memory, so the file handle closes before
                    // decoding. Position must be reset to 0, or the decoder starts reading at the
                    // end of the stream.
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (Stream fileStream = File.OpenRead(filePath))
                        {
                            fileStream.CopyTo(memoryStream);
                            memoryStream.Position = 0;
                        }

                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.CacheOption = BitmapCacheOption.None;
                        // A corrupt or unsupported format surfaces here as FileFormatException or
                        // NotSupportedException, which are caught below.
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();
                    }

                    return true;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("Could not validate image: {0}", ex);
            }
            catch (IOException ex)
            {
                Log.Error("Could not validate image: {0}", ex);
            }
            catch (FileFormatException ex)
            {
                Log.Error("The file was not a valid image: {0}", ex);
            }
            catch (NotSupportedException ex)
            {
                Log.Error("The file was not a valid image: {0}", ex);
            }

            return false;
        }
    }
}
