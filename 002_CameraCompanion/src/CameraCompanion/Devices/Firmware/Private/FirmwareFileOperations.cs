/*
 * Manages firmware files in a fixed subdirectory of the user's temp folder. Each name is built
 * from the model and version, with the version's dots turned into underscores and ".bin" appended;
 * downloads in progress carry an extra ".part" suffix. Cleanup for a model deletes every partial
 * file and every complete file whose parsed version is lower than the given latest version. It
 * logs any name it cannot parse or file it cannot delete.
 */
using Common.FileSystem;
using Telvonex.Core.Logging;
using Telvonex.Web.Firmware;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class FirmwareFileOperations : IFirmwareFileOperations
    {
        public const string PartSuffix = ".part";
        private const string FirmwareTempSubDir = "ACC Firmware files";
        private const string FirmwareExtension = ".bin";
        private const string Dash = "-";
        private const char Separator = '_';
        private const char Dot = '.';

        private readonly IFileSystemOperations fileSystemOperations;

        public FirmwareFileOperations(IFileSystemOperations fileSystemOperations)
        {
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task RemoveFilesAsync(string modelName, FirmwareVersion latestVersion)
        {
            // Cleanup runs on the thread pool, and the returned task ends when cleanup has
            // finished.
            await Task.Run(() => RemoveFiles(modelName, latestVersion));
        }

        public string GetFirmwarePath(FirmwareInfo firmwareInfo, string modelName)
        {
            // For model "M1065" and a version that prints as "9.80.1", the name is
            // "M1065-9_80_1.bin" inside the temp subdirectory.
            var firmwarePath = Path.Combine(GetFirmwareTempDir(), GetFileName(modelName, firmwareInfo.Version));
            // Getting a path also makes sure the directory exists, so callers can create or check
            // the file directly.
            CreateTempDirectory();
            return firmwarePath;
        }

        public Stream CreateFirmwareFile(string firmwarePath)
        {
            CreateTempDirectory();
            return fileSystemOperations.OpenFile(firmwarePath, FileMode.Create);
        }

        public Stream OpenFirmwareFile(string firmwarePath)
        {
            return fileSystemOperations.OpenFile(firmwarePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public bool FirmwareExists(string firmwarePath)
        {
            return fileSystemOperations.FileExists(firmwarePath);
        }

        public Task<bool> RenameFirmwareFileAsync(string firmwarePath, string newName)
        {
            return fileSystemOperations.RenameFileAsync(firmwarePath, newName);
        }

        private void RemoveFiles(string modelName, FirmwareVersion latestVersion)
        {
            var firmwareTempDir = GetFirmwareTempDir();
            if (fileSystemOperations.DirectoryExists(firmwareTempDir))
            {
                // "*.bin*" matches both finished ".bin" files and ".bin.part" files. The model
                // filter is a case-sensitive substring match on each returned name.
                var filesForModel = fileSystemOperations.EnumerateFiles(firmwareTempDir, $"*{FirmwareFileOperations.FirmwareExtension}*").Where(f => f.Contains(modelName));
                foreach (var filename in filesForModel)
                {
                    // Partial files are deleted whatever version they carry.
                    if (filename.Contains(PartSuffix))
                    {
                        RemovePartlyDownloadedFile(filename);
                    }
                    else
                    {
                        RemoveOldFirmwareFiles(modelName, latestVersion, filename);
                    }
                }
            }
        }

        private void RemoveOldFirmwareFiles(string modelName, FirmwareVersion latestVersion, string fileName)
        {
            try
            {
                // Reverses GetFileName: "M1065-9_80_1.bin" loses its extension, then the "M1065-"
                // prefix, and its underscores become dots, giving "9.80.1".
                var firmware = new FirmwareVersion(Path.GetFileNameWithoutExtension(fileName).Replace($"{modelName}{Dash}", string.Empty).Replace(Separator, Dot));
                // Only strictly older versions are deleted; the file for the latest version and
                // any newer one stay.
                if (firmware < latestVersion)
                {
                    if (!fileSystemOperations.DeleteFile(fileName))
                    {
                        Log.Warn("Failed to remove firmware file: {0}", fileName);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Names that the FirmwareVersion constructor rejects with these exceptions are
                // logged, and the file is kept.
                Log.Warn("Firmware file name is not valid: {0}", fileName);
            }
            catch (FormatException)
            {
                Log.Warn("Firmware file name is not valid: {0}", fileName);
            }
        }

        private void RemovePartlyDownloadedFile(string fileName)
        {
            if (!fileSystemOperations.DeleteFile(fileName))
            {
                Log.Warn("Failed to remove firmware file: {0}", fileName);
            }
        }

        private static string GetFirmwareTempDir()
        {
            // Path.GetTempPath gives the current user's temp folder, so these files are kept per
            // user.
            return Path.Combine(Path.GetTempPath(), FirmwareFileOperations.FirmwareTempSubDir);
        }

        private static string GetFileName(string modelName, FirmwareVersion version)
        {
            var builder = new StringBuilder();
            builder.Append(modelName);
            builder.Append(FirmwareFileOperations.Dash);
            builder.Append(version.ToString().Replace(FirmwareFileOperations.Dot, FirmwareFileOperations.Separator));
            builder.Append(FirmwareFileOperations.FirmwareExtension);
            return builder.ToString();
        }

        private void CreateTempDirectory()
        {
            fileSystemOperations.CreateDirectoryIfNotExists(GetFirmwareTempDir());
        }
    }
}
