/*
 * Tests call FileSystemOperations directly, checking how a timestamped file name is built from a
 * name, a time, an extension and a pattern, and that a missing file reads as empty text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Common.FileSystem.Private;
using Xunit;

namespace CameraCompanion.Tests.Common
{
    public class FileSystemOperationsTests
    {
        [Fact]
        public void TimestampedFileNameHasNoInvalidCharacters()
        {
            // The slash in the name becomes a dash, and the name and timestamp are joined by an
            // underscore before the extension.
            var name = new FileSystemOperations().GetTimestampedFileName("Entrance/Door", new DateTime(2026, 12, 10, 8, 30, 5), ".jpg", "yyyyMMdd-HHmmss");

            Assert.Equal("Entrance-Door_20261210-083005.jpg", name);
            // A name of only white space throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new FileSystemOperations().GetTimestampedFileName(" ", DateTime.Now, ".jpg"));
        }

        [Fact]
        public async Task MissingFileIsReadAsEmpty()
        {
            var missing = Path.Combine(Path.GetTempPath(), "cc-missing-" + Guid.NewGuid().ToString("N") + ".txt");

            // A missing file gives an empty string rather than an exception.
            Assert.Equal(string.Empty, await new FileSystemOperations().ReadFileAsync(missing));
        }

        [Fact]
        public void TimestampWithMillisecondsTakesATimePatternWithoutSeconds()
        {
            // InvariantCulture is read-only, so a clone is changed; the current culture is
            // restored in finally so later tests on the thread see the old one.
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            culture.DateTimeFormat.LongTimePattern = "HH.mm";
            var before = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
            try
            {
                var name = new FileSystemOperations().GetTimestampedFileName("Door", new DateTime(2026, 12, 10, 8, 30, 5), ".jpg", includeMilliseconds: true);

                // Without a pattern the culture's short date and long time patterns are used:
                // yyyy-MM-dd gives 2026-12-10 and HH.mm gives 08.30.
                Assert.Equal("Door_2026-12-10_08.30.jpg", name);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }
    }
}
