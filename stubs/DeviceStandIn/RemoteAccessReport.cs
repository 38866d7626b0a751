// Stand-in for the Remote Access ACAP's report to the maker's remote access service: when it starts on a camera, it tells the
// service its version. The service is played by the web services' folder (the program's Telvonex.Web stand-in reads it).
using System.IO;
using System.Text.Json;

namespace DeviceStandIn
{
    /// <summary>
    /// Writes the version of a camera's running Remote Access ACAP (application "RemoteAccess") to the web services' folder
    /// that <see cref="StandInNetwork.RemoteAccessFolder"/> names: RemoteAccess/&lt;SERIAL&gt;.json, {"Version":"1.3.0"}.
    /// </summary>
    internal static class RemoteAccessReport
    {
        public const string ApplicationName = "RemoteAccess";

        public static void Write(string webServicesFolder, string serialNumber, StandInApplication application)
        {
            if (webServicesFolder == null || application == null || application.Name != ApplicationName || !application.IsRunning)
            {
                return;
            }

            var folder = Path.Combine(webServicesFolder, "RemoteAccess");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, serialNumber + ".json"), JsonSerializer.Serialize(new { Version = application.Version }));
            StandInNetwork.Trace(serialNumber + ": Remote Access ACAP " + application.Version + " reported to " + webServicesFolder);
        }
    }
}
