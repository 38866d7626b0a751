using System;
using Common.FileSystem.Private;
using Xunit;

namespace CameraCompanion.Tests.Common
{
    public class FileSystemOperationsTests
    {
        [Fact]
        public void TimestampedFileNameHasNoInvalidCharacters()
        {
            var name = new FileSystemOperations().GetTimestampedFileName("Entrance/Door", new DateTime(2026, 12, 10, 8, 30, 5), ".jpg", "yyyyMMdd-HHmmss");

            Assert.Equal("Entrance-Door_20261210-083005.jpg", name);
            Assert.Throws<ArgumentException>(() => new FileSystemOperations().GetTimestampedFileName(" ", DateTime.Now, ".jpg"));
        }
    }
}
