using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// Creates the system report: one zip file that holds what support needs to look into a problem (the cameras' server
    /// reports, the computer's reports and event logs, and the program's own logs).
    /// </summary>
    public interface ISystemReportService
    {
        /// <summary>
        /// Writes the system report to the zip file <paramref name="filePath"/>.
        /// </summary>
        /// <param name="filePath">The zip file to write.</param>
        /// <param name="ct">Cancels the report.</param>
        /// <param name="includeCameraReports">True to add a server report of each camera of the current site.</param>
        /// <returns>True when the zip file was written.</returns>
        Task<bool> GenerateSystemReportAsync(string filePath, CancellationToken ct, bool includeCameraReports);
    }
}
