/*
 * Checks the live view's volume indicator. Setting Volume writes the volume setting. The mute
 * command toggles IsMuted and the mute setting, and it brings the earlier volume back. Moving the
 * volume while muted ends the mute. One test uses TestProgram and its Restart to show that this
 * state carries over into the restarted program.
 */
using System;
using CameraCompanion.LiveView.Audio.Private;
using CameraCompanion.LiveView.Private;
using CameraCompanion.Tests.Devices;
using CameraCompanion.Tests.Workspace;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.LiveViewWorkspace
{
    /// <summary>
    /// The live view's audio volume and mute, kept in the live view's settings; the mute button mutes and gives the volume
    /// back, also when the program has started again in between.
    /// </summary>
    public sealed class LiveViewAudioTests : IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;

        public LiveViewAudioTests()
        {
            program = new StandInProgram(network);
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public void TheVolumeIsKeptAndTheMuteButtonMutesAndGivesItBack()
        {
            var volume = program.Resolve<ILiveViewVolumeIndicatorViewModel>();

            volume.Volume = 40;
            Assert.Equal(40, program.Resolve<ILiveViewVolumeSetting>().Value);

            // Muting shows a Volume of 0 but must keep 40 to give back later.
            volume.MuteCommand.Execute(null);
            Assert.True(volume.IsMuted);
            Assert.Equal(0, volume.Volume);
            Assert.True(program.Resolve<ILiveViewMuteSetting>().Value);

            volume.MuteCommand.Execute(null);
            Assert.False(volume.IsMuted);
            Assert.Equal(40, volume.Volume);
            Assert.False(program.Resolve<ILiveViewMuteSetting>().Value);
        }

        [Fact]
        public void TheMuteButtonGivesTheVolumeBackAfterTheProgramStartsAgain()
        {
            using (var muted = new TestProgram())
            {
                var volume = muted.Resolve<ILiveViewVolumeIndicatorViewModel>();
                volume.Volume = 40;
                volume.MuteCommand.Execute(null);

                // The view model resolved after Restart must still be muted and must still know
                // the 40 it had before muting.
                using (var restarted = muted.Restart())
                {
                    volume = restarted.Resolve<ILiveViewVolumeIndicatorViewModel>();
                    Assert.True(volume.IsMuted);

                    volume.MuteCommand.Execute(null);
                    Assert.Equal(40, volume.Volume);
                }
            }
        }

        [Fact]
        public void MovingTheVolumeWhileMutedUnmutes()
        {
            var volume = program.Resolve<ILiveViewVolumeIndicatorViewModel>();
            volume.MuteCommand.Execute(null);

            // Setting a volume while muted unmutes and stores the new value, not the one from
            // before muting.
            volume.Volume = 20;

            Assert.False(volume.IsMuted);
            Assert.False(program.Resolve<ILiveViewMuteSetting>().Value);
            Assert.Equal(20, program.Resolve<ILiveViewVolumeSetting>().Value);
        }
    }
}
