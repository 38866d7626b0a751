using System.Linq;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.LiveViewWorkspace
{
    /// <summary>
    /// The full screen's split layouts: the cameras chosen for each split size, kept in the split setting of the site, and
    /// the size shown last.
    /// </summary>
    public sealed class FullScreenSplitTests : System.IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;

        public FullScreenSplitTests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public void TheSplitLayoutSavedIsReadBackFromItsSetting()
        {
            Camera first = program.AddToSite(network.Cameras[0]);
            Camera second = program.AddToSite(network.Cameras[1]);

            // The order is kept as passed: second before first, in one row and two columns.
            program.Resolve<IFullScreenSettingsService>().SaveSplitConfiguration(new[] { second, first }, 1, 2);

            var setting = program.Resolve<IFullScreenSplitSetting>();
            // The setting holds one entry for this size, with the camera ids stored as raw values
            // in the order saved.
            Assert.Equal(new[] { second.Id, first.Id }, setting.Value.List.Single().CameraIds.List.Select(id => new CameraId(id)));
            var service = program.Resolve<IFullScreenSettingsService>();
            Assert.Equal(new[] { second, first }, service.GetCameras(1, 2));
            Assert.Equal(1, service.DefaultSplitRows);
            Assert.Equal(2, service.DefaultSplitColumns);
        }

        [Fact]
        public void ASizeWithNoSavedLayoutShowsTheSiteCamerasInOrderAndTheDefaultSizeGrowsWithThem()
        {
            var service = program.Resolve<IFullScreenSettingsService>();
            // With no cameras yet, the default size is one row.
            Assert.Equal(1, service.DefaultSplitRows);

            Camera first = program.AddToSite(network.Cameras[0]);
            Camera second = program.AddToSite(network.Cameras[1]);
            // The third camera is the second video source of the first device, giving the site
            // three cameras for a 2x2 grid of four cells.
            Camera third = program.AddToSite(network.Cameras[0], 1);

            Assert.Equal(new[] { first }, service.GetCameras(1, 1));
            // There are four cells but three cameras, so only those three come back, and the
            // default grows to 2x2 to fit them.
            Assert.Equal(new[] { first, second, third }, service.GetCameras(2, 2));
            Assert.Equal(2, service.DefaultSplitRows);
            Assert.Equal(2, service.DefaultSplitColumns);
        }

        [Fact]
        public void ACameraRemovedFromTheSiteLeavesAnEmptyCellAndSavingASizeAgainReplacesItsLayout()
        {
            Camera first = program.AddToSite(network.Cameras[0]);
            Camera second = program.AddToSite(network.Cameras[1]);
            var service = program.Resolve<IFullScreenSettingsService>();
            service.SaveSplitConfiguration(new[] { first, second }, 2, 1);
            // Saving a second size adds an entry beside the 2x1 one.
            service.SaveSplitConfiguration(new[] { second }, 1, 1);

            program.Resolve<ICameraService>().Remove(first.Id);

            var cells = service.GetCameras(2, 1).ToList();
            // The removed camera's cell stays in place as an EmptyCamera, so the remaining camera
            // keeps its position.
            Assert.IsType<EmptyCamera>(cells[0]);
            Assert.Equal(second, cells[1]);

            service.SaveSplitConfiguration(new[] { second, second }, 2, 1);
            // There are still two entries, because the 2x1 layout was replaced, not appended; the
            // same camera may also fill both of its cells.
            Assert.Equal(2, program.Resolve<IFullScreenSplitSetting>().Value.List.Count);
            Assert.Equal(new[] { second, second }, service.GetCameras(2, 1));
        }
    }
}
