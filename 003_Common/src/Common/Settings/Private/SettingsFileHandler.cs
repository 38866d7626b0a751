/*
 * Locates one settings file and opens it for reading or writing. The constructor joins the
 * directory value and the file name value once into FilePath, so later changes to those values do
 * not move the file. Readers and writers both use UTF-8, and each call opens a new stream that the
 * caller must dispose.
 */
using System;
using System.IO;
using System.Text;
namespace Common.Settings.Private
{

    using Telvonex.Core.Logging;

    internal class SettingsFileHandler : ISettingsFileHandler
    {
        public SettingsFileHandler(IProductSetting<string> directoryPath, IProductSetting<string> fileName)
        {
            this.FilePath = Path.Combine(directoryPath.Value, fileName.Value);
        }

        public string FilePath { get; private set; }

        public TextWriter CreateTextWriter()
        {
            // Passing false truncates an existing file instead of appending to it, so each save
            // replaces the whole document.
            return new StreamWriter(this.FilePath, false, Encoding.UTF8);
        }

        public TextReader CreateTextReader()
        {
            return new StreamReader(this.FilePath, Encoding.UTF8);
        }

        public bool SettingsFileExists()
        {
            return File.Exists(this.FilePath);
        }

        public bool CreateSettingsPathIfNotExists()
        {
            var path = Path.GetDirectoryName(this.FilePath);
            // Returns true when the directory already exists or is created. IO and access failures
            // are logged and return false, and the repository's Save then writes nothing.
            if (!Directory.Exists(path))
            {
                try
                {
                    Log.Info(@"Creating path: {0}", path);
                    Directory.CreateDirectory(path);
                    return true;
                }
                catch (IOException ioException)
                {
                    Log.Warn("Unable to create path {0}. Exception {1}.", path, ioException);
                    return false;
                }
                catch (UnauthorizedAccessException unauthorizedAccessException)
                {
                    Log.Warn("No authority to create path {0}. Exception {1}.", path, unauthorizedAccessException);
                    return false;
                }
            }

            return true;
        }
    }
}
