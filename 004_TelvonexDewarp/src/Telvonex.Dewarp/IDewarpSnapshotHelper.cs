/*
 * Contract for producing a dewarped snapshot bitmap asynchronously from a source bitmap and dewarp
 * settings.
 */
namespace Telvonex.Dewarp
{
    using System.Threading.Tasks;
    using System.Windows.Media.Imaging;

    public interface IDewarpSnapshotHelper
    {
        Task<BitmapSource> CreateDewarpedSnapshotAsync(DewarpData dewarpData, BitmapSource bitmap);
    }
}
