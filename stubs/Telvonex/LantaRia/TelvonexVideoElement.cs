// Stand-in for the maker's library LantaRia (DirectShow video element): the WPF element that plays a video source.
// A renderer that renders nothing: it opens its source (the program's streaming-session URL; VideoSource: opened at the
// stream's first video frame, a connection error when the stream ends before it), reads the stream of frames there (the
// wire form of the Telvonex.MediaStreaming stand-in) and reports what it reads: the natural size and audio of the
// stream's media type, buffering until the first video frame, the position of the frames shown, the end of the stream
// and a broken stream; it keeps its state and the values set and raises its events on its dispatcher.
// A recording's stream is read at the pace it would be shown (its frame times at the speed ratio, held while paused).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.MediaStreaming;

namespace LantaRia
{
    public class TelvonexVideoElement : FrameworkElement
    {
        // E_INVALIDARG: the source is not a URL.
        private const int InvalidSource = unchecked((int)0x80070057);

        private readonly ValleRa.DewarpingTransform dewarpingTransform = new ValleRa.DewarpingTransform();

        private CancellationTokenSource reading;

        private Uri source;
        private volatile VideoPlayerState state = VideoPlayerState.Closed;
        private bool isBuffering;
        private int openCount;

        public event EventHandler<GraphStateChangedEventArgs> StateChanged;

        public event EventHandler<BufferingChangedEventArgs> BufferingChanged;

        public event EventHandler<GraphErrorArgs> GraphError;

        public event EventHandler MediaEnded;

        public TimeSpan Position { get; set; }

        public double SpeedRatio { get; set; } = 1.0;

        public int Volume { get; set; }

        public bool IsMuted { get; set; }

        public bool RenderAudio { get; set; }

        public bool HasAudio { get; private set; }

        public double NaturalWidth { get; private set; }

        public double NaturalHeight { get; private set; }

        public bool UseHardwareDecoding { get; set; }

        public uint AdapterId { get; set; }

        public bool ForceSoftwareRendering { get; set; }

        public RenderHardwareStrategy SelectedRenderHardwareStrategy { get; private set; }

        public H264QualityMode TelvonexH264QualityMode { get; set; }

        public bool UseDewarpingTransform { get; set; }

        public int DewarpOutputHeight { get; set; }

        public void SelectRenderHardwareStrategy(RenderHardwareStrategy strategy)
        {
            this.SelectedRenderHardwareStrategy = strategy;
        }

        // The graph's dewarp filter, while one is asked for (a COM pointer, as the program takes it).
        public IntPtr GetDewarpingTransform()
        {
            return UseDewarpingTransform ? System.Runtime.InteropServices.Marshal.GetIUnknownForObject(dewarpingTransform) : IntPtr.Zero;
        }

        // Opens the source in place of the one open: connects and reads up to the stream's first video frame; the graph
        // then stands stopped and the callback runs on the element's dispatcher, and EndOpen throws when the source did
        // not open. The stream is read from then on. A source closed or replaced before it opened calls nothing back.
        public IAsyncResult BeginOpen(string source, AsyncCallback callback, object userState)
        {
            Uri url;
            if (!Uri.TryCreate(source, UriKind.Absolute, out url))
            {
                throw new TelvonexVideoException("The video source is not a URL: " + source, InvalidSource);
            }

            int open = ++this.openCount;
            this.reading?.Cancel();
            var cancellation = this.reading = new CancellationTokenSource();
            this.source = url;
            this.Position = TimeSpan.Zero;

            // Nothing is known of the stream until its media type is read.
            this.HasAudio = false;
            this.NaturalWidth = 0;
            this.NaturalHeight = 0;

            this.SetBuffering(true);

            var result = new TaskCompletionSource<object>(userState);
            // No async lambda here: its state machine would be a class the container's scan takes.
            VideoSource.OpenAsync(url, cancellation.Token).ContinueWith(opened =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (opened.IsFaulted)
                    {
                        result.SetException(opened.Exception.InnerException);
                    }
                    else if (opened.IsCanceled)
                    {
                        return;
                    }
                    else
                    {
                        foreach (var mediaTypes in opened.Result.Frames.OfType<MediaTypeFrame>())
                        {
                            this.SetMediaTypes(mediaTypes.MediaTypes);
                        }

                        this.SetState(VideoPlayerState.Stopped);
                        result.SetResult(null);
                        Task.Run(() => this.ReadAsync(opened.Result, open, cancellation.Token));
                    }

                    callback?.Invoke(result.Task);
                }));
            }, TaskScheduler.Default);

            return result.Task;
        }

        public void EndOpen(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
        }

        // Reads the stream's frames until it ends, breaks or another source is opened. A recording's stream (its stream
        // information gives its start position) is played as a renderer would: each frame shown when its time has come at
        // the speed ratio, none while paused, the position counted from the start position.
        private async Task ReadAsync(VideoSource source, int open, CancellationToken ct)
        {
            DateTime? firstVideoTime = null;
            TimeSpan? startPosition = null;
            DateTime lastFrameTime = DateTime.MinValue;
            DateTime lastShown = DateTime.MinValue;
            try
            {
                using (source.Stream)
                {
                    while (true)
                    {
                        var frame = source.Frames.Count > 0 ? source.Frames.Dequeue() : await MediaFrameFormat.ReadAsync(source.Stream, ct);
                        if (frame == null || frame.MajorFormat == MajorFormat.EndOfStream)
                        {
                            this.OnDispatcher(open, () => this.OnGraphEvent(GraphEventCode.Complete, 0));
                            return;
                        }

                        var mediaTypes = (frame as MediaTypeFrame)?.MediaTypes;
                        if (mediaTypes != null)
                        {
                            this.OnDispatcher(open, () => this.SetMediaTypes(mediaTypes));
                        }
                        else if (frame.MajorFormat == MajorFormat.StreamInfo)
                        {
                            startPosition = StartPosition(frame);
                        }
                        else if (frame.MajorFormat == MajorFormat.Video && !frame.IsPreroll)
                        {
                            if (startPosition.HasValue && firstVideoTime.HasValue)
                            {
                                await this.WaitUntilShownAsync(lastShown, frame.StartTime - lastFrameTime, ct);
                            }

                            lastFrameTime = frame.StartTime;
                            lastShown = DateTime.UtcNow;
                            firstVideoTime = firstVideoTime ?? frame.StartTime;
                            var position = (startPosition ?? TimeSpan.Zero) + (frame.StartTime - firstVideoTime.Value);
                            this.OnDispatcher(open, () =>
                            {
                                this.SetBuffering(false);
                                if (this.state == VideoPlayerState.Playing)
                                {
                                    this.Position = position;
                                }
                            });
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
            }
            catch (Exception e) when (e is IOException || e is HttpRequestException || e is MediaException)
            {
                this.OnDispatcher(open, () =>
                {
                    this.OnGraphEvent(GraphEventCode.StreamError, e.HResult);
                    this.OnGraphEvent(GraphEventCode.Complete, 0);
                });
            }
        }

        // The natural size and audio of the stream's media types.
        private void SetMediaTypes(TelvonexMediaTypeArray mediaTypes)
        {
            this.NaturalWidth = mediaTypes.VideoMediaType?.Width ?? 0;
            this.NaturalHeight = mediaTypes.VideoMediaType?.Height ?? 0;
            this.HasAudio = mediaTypes.AudioMediaType != null;
            this.InvalidateMeasure();
        }

        // The start position a recording's stream information gives ("...;position=<ticks>;..."); null for a live stream.
        private static TimeSpan? StartPosition(MediaFrame frame)
        {
            foreach (var part in System.Text.Encoding.UTF8.GetString(frame.GetData()).Split(';'))
            {
                long ticks;
                if (part.StartsWith("position=", StringComparison.Ordinal)
                    && long.TryParse(part.Substring("position=".Length), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out ticks))
                {
                    return TimeSpan.FromTicks(ticks);
                }
            }

            return null;
        }

        // Waits while paused, and until the frame's time after the last one shown has passed at the speed ratio.
        private async Task WaitUntilShownAsync(DateTime lastShown, TimeSpan sinceLastFrame, CancellationToken ct)
        {
            while (this.state == VideoPlayerState.Paused)
            {
                await Task.Delay(20, ct);
                lastShown = DateTime.UtcNow;
            }

            var speed = this.SpeedRatio > 0 ? this.SpeedRatio : 1.0;
            var due = lastShown + TimeSpan.FromTicks((long)(Math.Max(0, sinceLastFrame.Ticks) / speed));
            var wait = due - DateTime.UtcNow;
            if (wait > TimeSpan.Zero)
            {
                await Task.Delay(wait, ct);
            }
        }

        // Runs on the element's dispatcher while the source that was read is still the one open.
        private void OnDispatcher(int open, Action action)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (open == this.openCount)
                {
                    action();
                }
            }));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(this.NaturalWidth, this.NaturalHeight);
        }

        public void Play()
        {
            this.SetOpenState(VideoPlayerState.Playing);
        }

        public void Pause()
        {
            this.SetOpenState(VideoPlayerState.Paused);
        }

        public void PosterFramePause()
        {
            this.SetOpenState(VideoPlayerState.Paused);
        }

        public void Stop()
        {
            this.SetOpenState(VideoPlayerState.Stopped);
        }

        public void Close()
        {
            this.openCount++;
            this.reading?.Cancel();
            this.reading = null;
            this.source = null;
            this.SetBuffering(false);
            this.SetState(VideoPlayerState.Closed);
        }

        // Without an open source there is no graph to change.
        private void SetOpenState(VideoPlayerState newState)
        {
            if (this.source != null)
            {
                this.SetState(newState);
            }
        }

        private void SetState(VideoPlayerState newState)
        {
            if (this.state != newState)
            {
                this.state = newState;
                this.OnGraphEvent(GraphEventCode.StateChange, (int)newState);
            }
        }

        private void SetBuffering(bool buffering)
        {
            if (this.isBuffering != buffering)
            {
                this.isBuffering = buffering;
                this.OnGraphEvent(GraphEventCode.BufferingData, buffering ? 1 : 0);
            }
        }

        // Raises the element's event for a graph event, as the DirectShow graph reports them.
        private void OnGraphEvent(GraphEventCode eventCode, int param1)
        {
            switch (eventCode)
            {
                case GraphEventCode.StateChange:
                    this.StateChanged?.Invoke(this, new GraphStateChangedEventArgs((VideoPlayerState)param1));
                    break;

                case GraphEventCode.BufferingData:
                    this.BufferingChanged?.Invoke(this, new BufferingChangedEventArgs(param1 != 0));
                    break;

                case GraphEventCode.Complete:
                    this.MediaEnded?.Invoke(this, EventArgs.Empty);
                    break;

                case GraphEventCode.ErrorAbort:
                case GraphEventCode.StreamError:
                    this.GraphError?.Invoke(this, new GraphErrorArgs(eventCode, param1));
                    break;
            }
        }
    }
}
