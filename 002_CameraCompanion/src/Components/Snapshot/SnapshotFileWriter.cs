/*
 * Encodes a bitmap as JPEG and writes it to a path on a task from LongRunningTask.Run. The task
 * returns true on success and false when an I/O, access or argument error is caught and logged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using System.Windows.Media.Imaging;

namespace CameraCompanion.Components.Snapshot
{
    public class SnapshotFileWriter : ISnapshotFileWriter
    {
        public Task<bool> SaveSnapshotAsync(BitmapSource bitmap, string filePath)
        {
            return LongRunningTask.Run(() =>
            {
                // Building the encoder frame sits outside the try, so exceptions from
                // BitmapFrame.Create are not turned into false.
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));

                try
                {
                    // An existing file is left untouched and still reported as true, so a repeated
                    // save never overwrites it.
                    if (File.Exists(filePath))
                    {
                        return true;
                    }

                    using (var fileStream = File.OpenWrite(filePath))
                    {
                        encoder.Save(fileStream);
                    }
                }
                catch (IOException ex)
                {
                    Log.Warn("Failed to save snapshot: {0}", ex);
                    return false;
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Warn("Failed to save snapshot: {0}", ex);
                    return false;
                }
                catch (ArgumentException ex)
                {
                    Log.Warn("Failed to save snapshot: {0}", ex);
                    return false;
                }

                return true;
            });
        }
    }
}
