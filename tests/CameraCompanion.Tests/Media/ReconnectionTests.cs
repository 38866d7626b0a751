/*
 * Checks the back-off of the reconnection timer resolved from the program's container. Waits
 * double from one second and stop at thirty, ReportSuccess starts them over, and each resolution
 * gives a timer with its own count. xUnit creates a new instance of the class for each test and
 * disposes it afterwards, so every test gets a fresh container.
 */
using System;
using Autofac;
using CameraCompanion.Media.Video;
using Xunit;

namespace CameraCompanion.Tests.Media
{
    /// <summary>The waits of a video control between reconnections to a lost video (default connection configuration).</summary>
    public sealed class ReconnectionTests : IDisposable
    {
        private readonly IContainer container;

        public ReconnectionTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            container = builder.Build();
        }

        public void Dispose()
        {
            container.Dispose();
        }

        [Fact]
        public void EachReconnectionWaitsTwiceAsLongUpToTheLongestWait()
        {
            var timer = container.Resolve<IReconnectionTimer>();

            var waits = new[] { timer.NextReconnectionInterval(), timer.NextReconnectionInterval(), timer.NextReconnectionInterval(),
                timer.NextReconnectionInterval(), timer.NextReconnectionInterval(), timer.NextReconnectionInterval(), timer.NextReconnectionInterval() };

            // Traced: 1, 2, 4, 8 and 16 seconds, then 32 would pass the longest wait, so the sixth
            // and seventh waits are 30; TotalSeconds is truncated to int for the comparison.
            Assert.Equal(new[] { 1, 2, 4, 8, 16, 30, 30 }, Array.ConvertAll(waits, wait => (int)wait.TotalSeconds));
        }

        [Fact]
        public void VideoThatPlaysAgainStartsTheWaitsOver()
        {
            var timer = container.Resolve<IReconnectionTimer>();
            timer.NextReconnectionInterval();
            timer.NextReconnectionInterval();

            // After ReportSuccess the count restarts, so the next wait is one second again rather
            // than four.
            timer.ReportSuccess();

            Assert.Equal(TimeSpan.FromSeconds(1), timer.NextReconnectionInterval());
        }

        [Fact]
        public void EachVideoControlHasATimerOfItsOwn()
        {
            var first = container.Resolve<IReconnectionTimer>();
            first.NextReconnectionInterval();

            // A second Resolve still starts at one second after the first timer has advanced, so
            // the timers do not share a count.
            Assert.Equal(TimeSpan.FromSeconds(1), container.Resolve<IReconnectionTimer>().NextReconnectionInterval());
        }
    }
}
