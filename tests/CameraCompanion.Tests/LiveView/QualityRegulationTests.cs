/*
 * Checks which stream quality the regulation service allows. A camera added at its network address
 * gets the quality asked for. A camera at the address and port that ConvertToRemote gives for the
 * same serial number is held to Low, even when High is asked.
 */
using System;
using System.Net;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.LiveView.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.LiveViewWorkspace
{
    /// <summary>
    /// The quality regulation of live video: a camera on the network streams the quality asked for; a camera reached
    /// through remote access streams low quality, as no peer-to-peer connection is set up here.
    /// </summary>
    public sealed class QualityRegulationTests : IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;

        public QualityRegulationTests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public void ACameraOnTheNetworkKeepsTheQualityAskedForAndARemoteCameraIsHeldToLow()
        {
            Camera local = program.AddToSite(network.Cameras[0]);
            // Builds the remote connection from the local camera's serial, address and port. A
            // second camera is then made at that remote address; it is never added to the site.
            var remoteConnection = program.Resolve<IConnectionInfoConverter>()
                .ConvertToRemote(new DeviceConnectionInfo(local.SerialNumber, local.Address, local.Port));
            var remote = new Camera(new CameraId(Guid.NewGuid()), local.Name, remoteConnection.Address, remoteConnection.Port,
                local.SerialNumber, new NetworkCredential(), 0);
            var regulation = program.Resolve<IStreamProfileQualityRegulationService>();

            Assert.Equal(StreamProfileQuality.High, regulation.GetAllowedStreamProfileQuality(local, StreamProfileQuality.High));
            // Low asked for the local camera comes back Low, so the request is passed through
            // rather than replaced by a fixed value.
            Assert.Equal(StreamProfileQuality.Low, regulation.GetAllowedStreamProfileQuality(local, StreamProfileQuality.Low));
            // The remote camera gets Low although High was asked.
            Assert.Equal(StreamProfileQuality.Low, regulation.GetAllowedStreamProfileQuality(remote, StreamProfileQuality.High));
        }
    }
}
