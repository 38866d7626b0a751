/*
 * Resolves the customize page and the hardware decoding service from the real container module and
 * checks that their setters reach the stored settings, and checks the order in which graphics
 * cards are offered. Like the other container tests, it points XDG_DATA_HOME at a temporary folder
 * unique to each test before building the container, then restores the variable and deletes the
 * folder in Dispose, so the settings written here stay isolated from the user's own.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Components.Configuration.Customize;
using CameraCompanion.Components.Configuration.Customize.Video.Private;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.Video.Configuration.Private.GraphicsCards;
using CameraCompanion.Recordings.Playback;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    // The customize page and hardware decoding, built by the container as the program builds them. The page's view
    // (and the hardware decoding view model's visibility) are WPF and are checked by the build.
    public sealed class CustomizeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-customize-" + Guid.NewGuid().ToString("N"));
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly IContainer container;

        public CustomizeTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            container = builder.Build();
        }

        public void Dispose()
        {
            container.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CustomizePageWritesTheSnapshotFolderAndPlaybackJumpToTheSettings()
        {
            // Cast to the concrete view model to reach its snapshot directory and jump time
            // members.
            var page = (CustomizeControlViewModel)container.Resolve<ICustomizeControlViewModel>();

            page.SnapshotDirectoryViewModel.Path = Path.Combine(folder, "snapshots");
            page.PlaybackJumpTime = 12;

            // Read back through the setting interfaces resolved afresh, so the values must have
            // reached the settings themselves and not only the page.
            Assert.Equal(Path.Combine(folder, "snapshots"), container.Resolve<ISnapshotDirectorySetting>().Value);
            Assert.Equal(12, container.Resolve<IPlaybackJumpTimeSetting>().Value);
            // Only checks that the message contains the number, not its wording.
            Assert.Contains("12", page.PlaybackJumpMessage);
        }

        [Fact]
        public void HardwareDecodingKeepsTheChosenCardAndWhetherItIsOn()
        {
            var service = container.Resolve<IHardwareDecodingService>();

            service.IsHardwareDecodingEnabled = true;
            // The setting keeps adapter id 2; the card's name and device path are not checked.
            service.SetDecodingGraphicsCard(new GraphicsCard(2, "NVIDIA GeForce", @"PCI\VEN_10DE&DEV_1234"));

            var setting = container.Resolve<IHardwareDecodingSetting>().Value;
            Assert.True(setting.IsEnabled);
            Assert.Equal(2u, setting.AdapterId);
        }

        [Fact]
        public void ComputerWhoseCardsCannotBeListedOffersNoCard()
        {
            // Blocks on the task through Result; where no cards can be listed the service offers
            // an empty list rather than failing.
            var cards = container.Resolve<IHardwareDecodingService>().GetGraphicsCardViewModelsAsync().Result;

            Assert.Empty(cards);
        }

        [Fact]
        public void CardsAreOfferedIntelFirstThenNvidiaThenOthersThenAti()
        {
            var cards = new[]
            {
                new GraphicsCard(0, "AMD Radeon", @"PCI\VEN_1002&DEV_1"),
                new GraphicsCard(1, "Some Card", @"PCI\VEN_1234&DEV_1"),
                new GraphicsCard(2, "NVIDIA GeForce", @"PCI\VEN_10DE&DEV_1"),
                new GraphicsCard(3, "Intel UHD", @"PCI\VEN_8086&DEV_1")
            }.ToList();
            var sorter = new GraphicsCardSorter();

            // Negating the comparer reverses its order, so the card the sorter ranks highest comes
            // first: here adapters 3, 2, 1, 0, the reverse of the input order.
            cards.Sort((x, y) => -1 * sorter.Compare(x, y));

            // A uint array so the elements compare equal to the AdapterId values.
            Assert.Equal(new uint[] { 3, 2, 1, 0 }, cards.Select(card => card.AdapterId));
        }
    }
}
