using System;
using System.IO;
using System.Windows.Media.Imaging;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal class ImageVerifierService : IImageVerifierService
    {
        /// <summary>
        /// Returns true only if the whole file decodes as an image. A null, empty or missing path
        /// returns false without logging.
        /// </summary>
        public bool IsImageFile(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        // The file is copied into memory and closed before decoding, so it is not
                        // held open while the image is decoded.
                        using (Stream stream = File.OpenRead(filePath))
                        {
                            stream.CopyTo(memoryStream);
                            memoryStream.Position = 0;
                        }

                        var image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = memoryStream;
                        // By setting OnLoad cache option the image is actually loaded into memory stream
                        // directly and therefore we can dispose the stream.
                        // Since we only need to verify the image source we don't need to store the image 
                        // and can therefore dispose it when freezing the object.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        // With OnLoad, EndInit decodes the image immediately. Corrupt or
                        // unsupported data therefore throws here and is caught below. Exception
                        // types not caught below propagate to the caller.
                        image.EndInit();
                        image.Freeze();
                    }
                    return true;
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Error("Could not validate image: {0}", exception);
            }
            catch (IOException exception)
            {
                Log.Error("Could not validate image: {0}", exception);
            }
            catch (FileFormatException exception)
            {
                Log.Error("The file was not a valid image: {0}", exception);
            }
            catch (NotSupportedException exception)
            {
                Log.Error("The file was not a valid image: {0}", exception);
            }
            return false;
        }
    }
}
