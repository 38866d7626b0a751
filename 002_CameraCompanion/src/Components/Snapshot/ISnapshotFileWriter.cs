/*
 * Saves a bitmap to a file path asynchronously and returns a bool result.
 */
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace CameraCompanion.Components.Snapshot
{
    public interface ISnapshotFileWriter
    {
        Task<bool> SaveSnapshotAsync(BitmapSource bitmap, string filePath);
    }
}
