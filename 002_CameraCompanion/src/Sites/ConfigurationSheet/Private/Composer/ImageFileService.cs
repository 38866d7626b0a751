/*
 * Writes in-memory images as numbered PNG files in a temporary folder and deletes that folder
 * again on request. The folder path is `FolderPrefix` plus a per-instance GUID under the system
 * temp path, created on the first save. Every later save on the same instance reuses it, so
 * several batches share one folder. The caller calls `RemoveTempFolder` once the files are no
 * longer needed.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;

    internal class ImageFileService : IImageFileService
    {
        /// <summary>
        /// The GUID suffix is fixed for the instance's lifetime, so the folder recreated after a
        /// removal gets the same path.
        /// </summary>
        private const string FolderPrefix = "ACC_";
        private readonly Guid uniqueFolderSuffix = Guid.NewGuid();

        private const string PngExtension = ".png";
        private string tempFolder;
        /// <summary>
        /// Counts files across all calls and is never reset, even by `RemoveTempFolder`, so file
        /// names never repeat within the instance.
        /// </summary>
        private int fileCount;

        public void RemoveTempFolder()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.tempFolder))
                {
                    Log.Info("Removing temp folder {0}", this.tempFolder);
                    Directory.Delete(this.tempFolder, true);
                    // Clearing the path makes the next save create the folder again.
                    this.tempFolder = null;
                }
            }
            catch (IOException e)
            {
                Log.Warn("Could not delete temp files: {0}", e);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warn("Could not delete temp files: {0}", e);
            }
        }

        public Task<IList<string>> SaveImagesAsync(IList<Image> images)
        {
            return LongRunningTask.Run(() => this.SaveImages(images));
        }

        private IList<string> SaveImages(IEnumerable<Image> images)
        {
            if (string.IsNullOrEmpty(this.tempFolder))
            {
                // The path is stored before creation is attempted.
                this.tempFolder = Path.Combine(Path.GetTempPath(), FolderPrefix + this.uniqueFolderSuffix);
                try
                {
                    Directory.CreateDirectory(this.tempFolder);
                }
                catch (IOException ex)
                {
                    throw new ConfigurationSheetException("Could not create directory", ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new ConfigurationSheetException("Could not create directory", ex);
                }
            }

            var filePaths = new List<string>();

            foreach (var image in images)
            {
                var filePath = Path.Combine(
                    this.tempFolder,
                    (++this.fileCount).ToString(CultureInfo.InvariantCulture) + PngExtension);

                try
                {
                    image.Save(filePath, ImageFormat.Png);
                    // Paths are added only after a successful save, in input order.
                    filePaths.Add(filePath);
                }
                catch (ExternalException ex)
                {
                    // A failed save removes the whole folder, including files from earlier calls,
                    // before the error is wrapped.
                    this.RemoveTempFolder();
                    throw new ConfigurationSheetException("Could not save image", ex);
                }
            }

            return filePaths;
        }
    }
}
