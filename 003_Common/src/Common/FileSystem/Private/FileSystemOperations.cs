/*
 * Wraps System.IO file and directory calls behind IFileSystemOperations. The exception types it
 * catches become a false, empty-sequence or string.Empty result plus a log entry; other exceptions
 * reach the caller. Arguments are checked with Parameter.RequiresNotNullOrWhiteSpace before any
 * work, except in CreateTextFile, DirectoryExists and FileExists. The OpenFile overloads catch
 * nothing. Copy and rename run their blocking work on Task.Run, and ReadFileAsync reads through
 * the stream's Begin/End pair.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
namespace Common.FileSystem.Private
{

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using JetBrains.Annotations;

    using Property;

    /// <summary>
    /// Responsible for interfacing with the file system.
    /// </summary>
    internal class FileSystemOperations : IFileSystemOperations
    {
        /// <summary>
        /// Builds prefix, underscore, formatted timestamp, then the extension with no separator
        /// added before it.
        /// </summary>
        public string GetTimestampedFileName(
            [NotNull] [NotEmpty] string prefix,
            DateTime timestamp,
            [NotNull] [NotEmpty] string extension,
            string timestampFormat = null,
            bool includeMilliseconds = false)
        {
            Parameter.RequiresNotNullOrWhiteSpace(prefix, nameof(prefix));
            Parameter.RequiresNotNullOrWhiteSpace(extension, nameof(extension));

            // The default format comes from the current culture, e.g. en-US gives
            // "M/d/yyyy_h:mm:ss tt"; replacing invalid file-name characters turns it into
            // "M-d-yyyy_h-mm-ss tt", so the separators become literal hyphens.
            var defaultFormat = GetDateTimeFormat(includeMilliseconds);
            // The prefix is cleaned the same way; a caller-supplied timestampFormat and the
            // extension are used as given.
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                prefix = prefix.Replace(invalidChar, '-');
                defaultFormat = defaultFormat.Replace(invalidChar, '-');
            }

            // Invariant formatting keeps digits and AM/PM designators independent of the current
            // culture, even though the default pattern itself came from it.
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}_{1}{2}",
                prefix,
                timestamp.ToString(timestampFormat ?? defaultFormat, CultureInfo.InvariantCulture),
                extension);
        }

        /// <inheritdoc />
        public bool CreateDirectoryIfNotExists([NotNull] [NotEmpty] string directoryPath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath);

            try
            {
                // An existing directory counts as success with no further disk work.
                if (Directory.Exists(directoryPath))
                {
                    return true;
                }

                if (directoryPath != null)
                {
                    // CreateDirectory also creates any missing parent directories.
                    Directory.CreateDirectory(directoryPath);
                    return true;
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Warn("Failed to create directory: {0}", exception);
            }
            catch (IOException exception)
            {
                Log.Warn("Failed to create directory: {0}", exception);
            }
            catch (ArgumentException exception)
            {
                Log.Warn("Failed to create directory: {0}", exception);
            }

            // Failure result, reached when no branch above returned true, such as after a logged
            // exception.
            return false;
        }

        /// <inheritdoc />
        public bool DirectoryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        /// <inheritdoc />
        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }
        
        /// <inheritdoc />
        [NotNull]
        public IEnumerable<string> EnumerateFiles([NotNull] [NotEmpty] string directoryPath, string searchPattern = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath);

            try
            {
                // Directory.EnumerateFiles is lazy: only errors raised by this call are caught
                // here, while errors during the caller's iteration reach the caller. A null
                // pattern becomes "*", matching every file.
                return Directory.EnumerateFiles(directoryPath, searchPattern ?? "*");
            }
            catch (DirectoryNotFoundException exception)
            {
                Log.Warn("Failed to read files in directory: {0}", exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Warn("Failed to read files in directory: {0}", exception);
            }
            catch (ArgumentException exception)
            {
                Log.Warn("Failed to read files in directory: {0}", exception);
            }

            // Each caught failure yields an empty sequence, so a returned result is never null.
            return Enumerable.Empty<string>();
        }

        /// <inheritdoc />
        public bool CreateTextFile(string filePath, string fileContent)
        {
            try
            {
                // Any existing file is removed first so the new file holds only fileContent.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // File.CreateText writes UTF-8 text; the using block flushes and closes the file
                // before success is reported.
                using (var streamWriter = File.CreateText(filePath))
                {
                    streamWriter.Write(fileContent);
                }

                return true;
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Error("Failed to create file: {0}", exception);
            }
            catch (IOException exception)
            {
                Log.Error("Failed to create file: {0}", exception);
                return false;
            }

            // Reached after an UnauthorizedAccessException, which is logged as an error like the
            // IOException case.
            return false;
        }

        /// <inheritdoc />
        [CanBeNull]
        public Stream OpenFile([CanBeNull] [NotEmpty] string fileName, FileMode mode)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName);

            // File.Open failures reach the caller, and the caller owns and must dispose the
            // returned stream.
            return File.Open(fileName, mode);
        }

        /// <inheritdoc />
        [CanBeNull]
        public Stream OpenFile(
            [CanBeNull] [NotEmpty] string fileName,
            FileMode mode,
            FileAccess access,
            FileShare share)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName);

            return File.Open(fileName, mode, access, share);
        }

        /// <inheritdoc />
        public bool DeleteFile([NotNull] [NotEmpty] string fileName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName);

            try
            {
                // File.Delete does not throw for a missing file, so deleting a path that does not
                // exist returns true.
                File.Delete(fileName);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <inheritdoc />
        public bool DeleteDirectory([NotNull] [NotEmpty] string directoryPath)
        {
            Parameter.RequiresNotNullOrWhiteSpace(directoryPath);

            try
            {
                // Without the recursive flag a non-empty directory throws IOException, and a
                // missing one raises DirectoryNotFoundException, also an IOException; both return
                // false.
                Directory.Delete(directoryPath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <inheritdoc />
        [NotNull]
        public async Task<bool> RenameFileAsync([NotNull] [NotEmpty] string filePath, [NotNull] [NotEmpty] string newFileName)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath);
            Parameter.RequiresNotNullOrWhiteSpace(newFileName);
            Log.Info("Renaming file: {0} -> {1}", filePath, newFileName);

            // A missing source returns false with no warning; only the Info line above records the
            // attempt.
            if (File.Exists(filePath))
            {
                try
                {
                    await Task.Run(
                        () =>
                            {
                                // newFileName is joined to the source's folder, so the file stays
                                // in the same directory; the copy overwrites any existing target
                                // before the source is deleted. If the delete fails, the result is
                                // false although the copy exists.
                                File.Copy(filePath, Path.Combine(Path.GetDirectoryName(filePath), newFileName), true);
                                File.Delete(filePath);
                            });
                    return true;
                }
                catch (IOException exception)
                {
                    Log.Warn("Could not rename file. Error: {0}", exception.Message);
                }
                catch (UnauthorizedAccessException exception)
                {
                    Log.Warn("Could not rename file. Error: {0}", exception.Message);
                }
                catch (NotSupportedException exception)
                {
                    Log.Warn("Could not rename file. Error: {0}", exception.Message);
                }
            }

            return false;
        }
        
        /// <inheritdoc />
        [NotNull]
        public async Task<bool> CopyFileAsync([NotNull] [NotEmpty] string filePath, [NotNull] [NotEmpty] string newFilePath, bool overwrite)
        {
            Parameter.RequiresNotNullOrWhiteSpace(filePath);
            Parameter.RequiresNotNullOrWhiteSpace(newFilePath);
            Log.Info("Copying file: {0} -> {1}", filePath, newFilePath);

            if (File.Exists(filePath))
            {
                try
                {
                    await Task.Run(
                        () =>
                            {
                                // With overwrite false an existing target raises IOException,
                                // which is logged and returns false.
                                File.Copy(filePath, newFilePath, overwrite);
                            });
                    return true;
                }
                catch (IOException exception)
                {
                    Log.Warn("Could not copy file. Error: {0}", exception.Message);
                }
                catch (UnauthorizedAccessException exception)
                {
                    Log.Warn("Could not copy file. Error: {0}", exception.Message);
                }
                catch (NotSupportedException exception)
                {
                    Log.Warn("Could not copy file. Error: {0}", exception.Message);
                }
            }

            return false;
        }

        /// <inheritdoc />
        [NotNull]
        public async Task<string> ReadFileAsync([NotNull] [NotEmpty] string fileName, long maxLength = long.MaxValue)
        {
            Parameter.RequiresNotNullOrWhiteSpace(fileName);

            try
            {
                var fileInfo = new FileInfo(fileName);
                // The buffer holds the smaller of the file length and maxLength, e.g. a 10-byte
                // file with maxLength 4 gives a 4-byte buffer and only those bytes are decoded. A
                // missing file throws FileNotFoundException from Length, caught below as
                // IOException.
                var data = fileInfo.Length < maxLength ? new byte[fileInfo.Length] : new byte[maxLength];
                using (var fileStream = OpenFile(fileName, FileMode.Open))
                {
                    // One read fills the buffer from offset 0, and the whole buffer is then
                    // decoded as UTF-8.
                    await ReadAsync(fileStream, data);
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch (SecurityException exception)
            {
                Log.Warn("Could not read file. Error: {0}", exception.Message);
            }
            catch (ArgumentException exception)
            {
                Log.Warn("Could not read file. Error: {0}", exception.Message);
            }
            catch (UnauthorizedAccessException exception)
            {
                Log.Warn("Could not read file. Error: {0}", exception.Message);
            }
            catch (PathTooLongException exception)
            {
                Log.Warn("Could not read file. Error: {0}", exception.Message);
            }
            catch (NotSupportedException exception)
            {
                Log.Warn("Could not read file. Error: {0}", exception.Message);
            }
            catch (IOException exception)
            {
                Log.Warn("Could not read file. Error: {0}", exception.Message);
            }

            // Each caught failure yields string.Empty, the same value an empty file produces.
            return string.Empty;
        }

        private static Task<int> ReadAsync(Stream fileStream, byte[] data)
        {
            // Adapts the stream's BeginRead/EndRead pair into a Task<int> that reads up to
            // data.Length bytes at offset 0 and yields the count read.
            return Task<int>.Factory.FromAsync(fileStream.BeginRead, fileStream.EndRead, data, 0, data.Length, null);
        }

        private static string GetDateTimeFormat(bool includeMilliseconds)
        {
            // The pattern follows the current culture, so default file names differ between
            // machines with different regional settings.
            string format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + "_" +
                            CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;

            if (includeMilliseconds)
            {
                // Splitting on "ss" inserts milliseconds after the seconds, e.g. "h:mm:ss tt"
                // becomes "h:mm:ss.fff tt"; a pattern without "ss" is left unchanged.
                var split = format.Split(new[] { "ss" }, StringSplitOptions.None);
                if (split.Length > 1)
                {
                    format = split[0] + "ss.fff" + split[1];
                }
            }

            return format;
        }
    }
}
