using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport.ZipArchive
{
    /// <summary>
    /// Collects files and folders and saves them as one zip file.
    /// </summary>
    public interface IZipArchiveWriter
    {
        /// <summary>
        /// Gets or sets the comment of the zip file.
        /// </summary>
        string ArchiveComment { get; set; }

        /// <summary>
        /// Adds a file, in the archive's folder <paramref name="archiveDirectoryPath"/> (its root when null).
        /// </summary>
        void AddFile(string filePath, string archiveDirectoryPath = null);

        /// <summary>
        /// Adds the files and folders of a folder, in the archive's folder <paramref name="archiveDirectoryPath"/> (its root when null).
        /// </summary>
        void AddFilesFromDirectory(string directoryPath, string archiveDirectoryPath = null);

        /// <summary>
        /// Saves the files added to the zip file <paramref name="outputFilePath"/>.
        /// </summary>
        void Save(string outputFilePath);

        /// <summary>
        /// Saves the files added to the zip file <paramref name="outputFilePath"/> on a thread of its own.
        /// </summary>
        Task SaveAsync(string outputFilePath);
    }
}
