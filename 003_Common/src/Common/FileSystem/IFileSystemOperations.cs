using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
namespace Common.FileSystem
{

    using JetBrains.Annotations;

    using Property;

    /// <summary>
    /// Interface for a utility to handle file system interactions.
    /// </summary>
    public interface IFileSystemOperations
    {
        /// <summary>
        /// Gets the timestamped file name.
        /// </summary>
        /// <param name="prefix">
        /// The prefix.
        /// </param>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <param name="extension">
        /// The extension.
        /// </param>
        /// <param name="timestampFormat">
        /// The timestamp format.
        /// </param>
        /// <param name="includeMilliseconds">
        /// Flag to make the file timestamped with milliseconds. Default value : false.
        /// </param>
        /// <returns>
        /// The timestamped file name.
        /// </returns>
        string GetTimestampedFileName(
            [NotNull][NotEmpty] string prefix,
            DateTime timestamp,
            [NotNull][NotEmpty] string extension,
            string timestampFormat = null,
            bool includeMilliseconds = false);

        /// <summary>
        /// Creates a directory in the file system if it does not already exist.
        /// </summary>
        /// <param name="directoryPath">
        /// The full file path of the directory to be created.
        /// </param>
        /// <returns>
        /// Returns true if the directory already exists or is successfully created in the file system; Returns false otherwise.
        /// </returns>
        bool CreateDirectoryIfNotExists([NotNull][NotEmpty] string directoryPath);

        /// <summary>
        /// The create text file.
        /// </summary>
        /// <param name="filePath">
        /// The file path.
        /// </param>
        /// <param name="fileContent">
        /// The file content.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        bool CreateTextFile(string filePath, string fileContent);

        /// <summary>
        /// Determines whether a directory exists.
        /// </summary>
        /// <param name="directoryPath">
        /// The full file path for the directory to be checked.
        /// </param>
        /// <returns>
        /// Returns whether the directory exists or not.
        /// </returns>
        bool DirectoryExists(string directoryPath);

        /// <summary>
        /// Determines whether a file exists in the file system.
        /// </summary>
        /// <param name="filePath">
        /// The full file path for the file to be checked.
        /// </param>
        /// <returns>
        /// Returns whether the file exists or not.
        /// </returns>
        bool FileExists(string filePath);

        /// <summary>
        /// Returns the full paths of all the files contained in the specified directory.
        /// </summary>
        /// <param name="directoryPath">
        /// The full path of the directory to search for the files in.
        /// </param>
        /// <param name="searchPattern"> The search string to match against the names of files in the specified directory. </param>
        /// <returns>
        /// The collection of paths of all the files contained in the specified directory.
        /// </returns>
        [NotNull]
        IEnumerable<string> EnumerateFiles([NotNull][NotEmpty] string directoryPath, string searchPattern = null);

        /// <summary>
        /// Opens a file stream of the specified file name with the specified mode.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file.
        /// </param>
        /// <param name="mode">
        /// The mode.
        /// </param>
        /// <returns>
        /// A FileStream representing the requested file.
        /// </returns>
        [CanBeNull]
        Stream OpenFile([CanBeNull][NotEmpty] string fileName, FileMode mode);

        /// <summary>
        /// Opens a file stream of the specified file name with the specified mode, access and share.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file.
        /// </param>
        /// <param name="mode">
        /// The file open mode.
        /// </param>
        /// <param name="access">
        /// The file access state after opening.
        /// </param>
        /// <param name="share">
        /// The file share state after opening.
        /// </param>
        /// <returns>
        /// A FileStream representing the requested file.
        /// </returns>
        [CanBeNull]
        Stream OpenFile([CanBeNull][NotEmpty] string fileName, FileMode mode, FileAccess access, FileShare share);

        /// <summary>
        /// Deletes a file from the file system.
        /// </summary>
        /// <param name="fileName">
        /// Full path of the file to delete.
        /// </param>
        /// <returns>
        /// True if operation was successful, false if it fails.
        /// </returns>
        bool DeleteFile([NotNull][NotEmpty] string fileName);

        /// <summary>
        /// Deletes the specified directory from the file system.
        /// </summary>
        /// <param name="directoryPath">
        /// Full path of the directory to delete.
        /// </param>
        /// <returns>
        /// True if operation was successful, false if it fails.
        /// </returns>
        bool DeleteDirectory([NotNull][NotEmpty] string directoryPath);

        /// <summary>
        /// Reads the content of a file asynchronously
        /// </summary>
        /// <param name="fileName">
        /// The path to the file to be read.
        /// </param>
        /// <param name="maxLength">
        /// The maximum number of bytes to read from the file.
        /// </param>
        /// <returns>
        /// The contents of the file as a string. (or) <see cref="string.Empty"/> if the operation fails.
        /// </returns>
        Task<string> ReadFileAsync([NotNull][NotEmpty] string fileName, long maxLength = long.MaxValue);

        /// <summary>
        /// Rename a file on the disk
        /// </summary>
        /// <param name="filePath">
        /// full file path
        /// </param>
        /// <param name="newFileName">
        /// The new file name.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>. True if rename was successful, false if it fails.
        /// </returns>
        [NotNull]
        Task<bool> RenameFileAsync([NotNull][NotEmpty] string filePath, [NotNull][NotEmpty] string newFileName);

        /// <summary>
        /// Copies a file to a new file name on disk
        /// </summary>
        /// <param name="filePath">
        /// full file path
        /// </param>
        /// <param name="newFilePath">
        /// The new file name.
        /// </param>
        /// <param name="overwrite">
        /// True to overwrite any existing file at the new file name
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>. True if copy was successful, false if it fails.
        /// </returns>
        [NotNull]
        Task<bool> CopyFileAsync([NotNull][NotEmpty] string filePath, [NotNull][NotEmpty] string newFilePath, bool overwrite);
    }
}
