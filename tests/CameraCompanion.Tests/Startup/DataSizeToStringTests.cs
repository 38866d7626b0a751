/*
 * Checks that DataSizeToString.FromBytes writes counts below 1024 as whole bytes and larger ones
 * in the largest 1024-based unit reached, with three significant digits, and refuses negative
 * sizes.
 */
using System;
using CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private;
using Xunit;

namespace CameraCompanion.Tests.Startup
{
    public class DataSizeToStringTests
    {
        [Theory]
        [InlineData(0L, "0 B")]
        [InlineData(1023L, "1023 B")]
        [InlineData(1024L, "1.00 KB")]
        [InlineData(1536L, "1.50 KB")]
        [InlineData(15L * 1024 * 1024 + 512 * 1024, "15.5 MB")]
        [InlineData(150L * 1024 * 1024 * 1024, "150 GB")]
        [InlineData(2L * 1024 * 1024 * 1024 * 1024, "2.00 TB")]
        public void ResourceLogShowsSizesInTheLargestUnitReached(long bytes, string expected)
        {
            Assert.Equal(expected, DataSizeToString.FromBytes(bytes));
        }

        [Fact]
        public void NegativeSizeIsRefused()
        {
            Assert.Throws<ArgumentException>(() => DataSizeToString.FromBytes(-1L));
            // The second call passes an int literal rather than a long.
            Assert.Throws<ArgumentException>(() => DataSizeToString.FromBytes(-1));
        }
    }
}
