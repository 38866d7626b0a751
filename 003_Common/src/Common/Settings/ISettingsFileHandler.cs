/*
 * Contract for a settings file at FilePath: it checks whether the file exists, creates its path
 * and opens text readers and writers.
 */
using System.IO;

namespace Common.Settings
{
    public interface ISettingsFileHandler
    {
        string FilePath { get; }
        TextWriter CreateTextWriter();
        TextReader CreateTextReader();
        bool SettingsFileExists();
        bool CreateSettingsPathIfNotExists();
    }
}
