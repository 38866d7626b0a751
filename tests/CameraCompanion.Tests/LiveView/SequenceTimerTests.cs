/*
 * Checks the full screen's sequence timer, which calls its action once per item duration read from
 * the sequence setting until Stop is called. The container writes its settings under a temporary
 * folder. It runs UI-thread work at once through ImmediateDispatcher, so no WPF dispatcher is
 * needed.
 */
using System;
using System.IO;
using System.Threading;
using Autofac;
using CameraCompanion.LiveView.FullScreen.Sequence;
using CameraCompanion.LiveView.FullScreen.Sequence.Private;
using CameraCompanion.Sites;
using Common.Settings;
using Telvonex.UI.UIDispatcher;
using Xunit;

namespace CameraCompanion.Tests.LiveViewWorkspace
{
    /// <summary>
    /// The sequence of the full screen switches to its next camera each item duration of the sequence setting, on the UI
    /// thread (here a dispatcher that runs the work at once), from start until stopped.
    /// </summary>
    public sealed class SequenceTimerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a folder of its own, which Dispose deletes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-sequence-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer container;

        public SequenceTimerTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            // This is registered after the module, and in Autofac the last registration wins, so
            // IDispatcherService resolves to it.
            builder.RegisterType<ImmediateDispatcher>().As<IDispatcherService>();
            container = builder.Build();
            container.Resolve<ISiteService>().AddNewCurrentSite("site");
        }

        public void Dispose()
        {
            container.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheSequenceSwitchesEachItemDurationUntilStopped()
        {
            // The test reads this 1 as one second: two switches must take at least 1900 ms.
            container.Resolve<ISettingsService>().WriteSetting(container.Resolve<ISequenceItemDurationSetting>(), 1);
            int switches = 0;
            // Autofac builds this factory, which passes the action to the timer it creates. The
            // count uses Interlocked because the timer may call the action from another thread.
            var timer = container.Resolve<Func<Action, ISequenceTimer>>()(() => Interlocked.Increment(ref switches));

            var elapsed = System.Diagnostics.Stopwatch.StartNew();
            timer.Start();
            // Waits at most 10 seconds for two switches.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref switches) >= 2, 10000));
            timer.Stop();
            int switchesWhenStopped = Volatile.Read(ref switches);
            // The wait is longer than one item duration, so a switch after Stop would show up.
            Thread.Sleep(1500);

            // The limit is 1900 rather than 2000 to leave room for timer slack.
            Assert.True(elapsed.ElapsedMilliseconds >= 1900, "two switches came before two item durations");
            Assert.Equal(switchesWhenStopped, Volatile.Read(ref switches));
        }

        /// <summary>
        /// Supplies the temporary folder as both application-data paths, so settings are written
        /// there.
        /// </summary>
        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }

        /// <summary>
        /// Runs every dispatch synchronously on the calling thread, including
        /// BeginDispatchOnUIThread, which does not queue.
        /// </summary>
        private class ImmediateDispatcher : IDispatcherService
        {
            public void DispatchOnUIThread(Action action)
            {
                action();
            }

            public T DispatchOnUIThread<T>(Func<T> function)
            {
                return function();
            }

            public void BeginDispatchOnUIThread(Action action)
            {
                action();
            }

            public System.Threading.Tasks.Task DispatchOnUIThreadAsync(Action action)
            {
                action();
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }
    }
}
