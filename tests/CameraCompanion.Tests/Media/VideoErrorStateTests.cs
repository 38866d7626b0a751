/*
 * Checks how the video exception handler from the program's container turns an open failure into a
 * video control state. Each TelvonexVideoException error code in the theory maps to the state
 * listed beside it, and an InvalidOperationException gives NotReady. The player states Playing and
 * Closed map through ToActualState to Playing and None.
 */
using System;
using Autofac;
using CameraCompanion.Media.Video;
using CameraCompanion.Media.Video.Private;
using LantaRia;
using Xunit;

namespace CameraCompanion.Tests.Media
{
    public class VideoErrorStateTests
    {
        /// <summary>
        /// unchecked casts let codes above int.MaxValue be written as the int value the exception
        /// takes.
        /// </summary>
        [Theory]
        [InlineData(unchecked((int)0x80040256), ActualState.NoAudioHardware)]
        [InlineData(unchecked((int)0x88760868), ActualState.RenderingError)]
        [InlineData(unchecked((int)0x80040217), ActualState.DecoderError)]
        [InlineData(unchecked((int)0x80040154), ActualState.MediaComponentError)]
        [InlineData(unchecked((int)0x80070057), ActualState.ConnectionError)]
        public void VideoControlGetsTheErrorStateOfAnOpenError(int errorCode, ActualState expected)
        {
            Assert.Equal(expected, ResolveHandler().GetErrorStateForException(new TelvonexVideoException("open failed", errorCode)));
        }

        [Fact]
        public void ElementNotReadyToOpenIsNotReady()
        {
            Assert.Equal(ActualState.NotReady, ResolveHandler().GetErrorStateForException(new InvalidOperationException("not loaded")));
        }

        [Theory]
        [InlineData(VideoPlayerState.Playing, ActualState.Playing)]
        [InlineData(VideoPlayerState.Closed, ActualState.None)]
        public void GraphStateBecomesTheVideoControlState(VideoPlayerState state, ActualState expected)
        {
            Assert.Equal(expected, state.ToActualState());
        }

        // The video control resolves its handler from the container that the program builds.
        private static IVideoExceptionHandler ResolveHandler()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // The container is disposed before the handler is used, so these tests need the
            // handler to keep working after that.
            using (var container = builder.Build())
            {
                return container.Resolve<IVideoExceptionHandler>();
            }
        }
    }
}
