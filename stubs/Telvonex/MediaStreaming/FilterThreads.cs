// Stand-in for the maker's library Telvonex.MediaStreaming: the filter thread that pulls a media source into a filter
// chain on a thread of its own, and the runner that awaits it.
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace Telvonex.MediaStreaming
{
    public interface IFilterThread
    {
        string ThreadName { get; }

        // Runs the source into its filters until the source ends, fails or the thread is interrupted.
        Task RunAsync(CancellationToken ct);

        // Ends the run (the receiver left); the filters are stopped.
        void Interrupt();
    }

    public interface IFilterChainRunner
    {
        Task ExecuteAsync(CancellationToken ct);
    }

    // What a filter thread runs: reads its media and writes it to its filters.
    public interface IMediaSource
    {
        void Run(CancellationToken ct);
    }

    public class ByteFilterThread : IFilterThread
    {
        private readonly ThreadPriority priority;
        private readonly CancellationTokenSource interruption = new CancellationTokenSource();

        public ByteFilterThread(ThreadPriority priority, int bufferSize)
        {
            this.priority = priority;
            BufferSize = bufferSize;
            ThreadName = "FilterThread";
        }

        public string ThreadName { get; set; }

        public int BufferSize { get; }

        public IMediaSource Source { get; set; }

        public Task RunAsync(CancellationToken ct)
        {
            if (Source == null)
            {
                throw new InvalidOperationException("The filter thread has no source.");
            }

            var done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            var thread = new Thread(() =>
            {
                using (var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, interruption.Token))
                {
                    try
                    {
                        Source.Run(linked.Token);
                        done.SetResult(null);
                    }
                    catch (OperationCanceledException) when (linked.IsCancellationRequested)
                    {
                        Log.Debug("{0} interrupted", ThreadName);
                        done.SetResult(null);
                    }
                    catch (Exception e)
                    {
                        Log.Info("{0} ended: {1}", ThreadName, e.Message);
                        done.SetException(e);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Priority = priority;
            thread.Name = ThreadName;
            thread.Start();
            return done.Task;
        }

        public void Interrupt()
        {
            interruption.Cancel();
        }
    }

    public class FilterChainRunner : IFilterChainRunner
    {
        private readonly IFilterThread filterThread;

        public FilterChainRunner(IFilterThread filterThread)
        {
            this.filterThread = filterThread;
        }

        public Task ExecuteAsync(CancellationToken ct)
        {
            return filterThread.RunAsync(ct);
        }
    }
}
