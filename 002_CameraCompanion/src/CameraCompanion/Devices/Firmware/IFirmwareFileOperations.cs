/*
 * File steps for firmware: get a model's firmware path, then create, open, check or rename a file
 * at that path, and remove a model's files measured against the latest version. Removal and
 * renaming are awaitable, and renaming returns a flag.
 */
using System.IO;
using System.Threading.Tasks;
using Telvonex.Web.Firmware;

namespace CameraCompanion.Devices.Firmware
{
    public interface IFirmwareFileOperations
    {
        Task RemoveFilesAsync(string modelName, FirmwareVersion latestVersion);

        string GetFirmwarePath(FirmwareInfo firmwareInfo, string modelName);

        Stream CreateFirmwareFile(string firmwarePath);

        Stream OpenFirmwareFile(string firmwarePath);

        bool FirmwareExists(string firmwarePath);

        Task<bool> RenameFirmwareFileAsync(string firmwarePath, string newName);
    }
}
