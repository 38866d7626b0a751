using System.IO;
using System.Text;

namespace CameraCompanion.Sites.Import.Private
{
    /// <summary>
    /// Opens a text file (UTF-8, as site files are written) for reading.
    /// </summary>
    internal class TextReaderService : ITextReaderService
    {
        public TextReader GetTextReader(string filePath)
        {
            return new StreamReader(filePath, Encoding.UTF8);
        }
    }
}
