using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// The DirectX diagnostics report of the computer.
    /// </summary>
    public interface IDxDiagReport
    {
        /// <summary>
        /// Writes the DxDiag report to <paramref name="outputFilePath"/>; when it cannot be made, the reason goes to a file of the
        /// same name ending in .error.
        /// </summary>
        Task CreateReportAsync(string outputFilePath, CancellationToken ct);
    }
}
