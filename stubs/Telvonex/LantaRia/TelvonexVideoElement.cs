// Stand-in for the maker's library LantaRia (DirectShow video element): the WPF element that plays a video source.
// A renderer that renders nothing: it opens its source, keeps its state and the values set, and raises its events
// from the graph events its state changes make. Reading the stream (and with it the natural size, audio, buffering
// and the end of a recording) comes with the Telvonex.MediaStreaming stand-in.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace LantaRia
{
    public class TelvonexVideoElement : FrameworkElement
    {
        // E_INVALIDARG: the source is not a URL.
        private const int InvalidSource = unchecked((int)0x80070057);

        private Uri source;
        private VideoPlayerState state = VideoPlayerState.Closed;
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

        // The graph holds no dewarp filter.
        public IntPtr GetDewarpingTransform()
        {
            return IntPtr.Zero;
        }

        // Opens the source in place of the one open; the callback runs on the element's dispatcher.
        public IAsyncResult BeginOpen(string source, AsyncCallback callback, object userState)
        {
            Uri url;
            if (!Uri.TryCreate(source, UriKind.Absolute, out url))
            {
                throw new TelvonexVideoException("The video source is not a URL: " + source, InvalidSource);
            }

            int open = ++this.openCount;
            this.source = url;
            this.Position = TimeSpan.Zero;

            // No stream is read, so no frame size and no audio are known.
            this.HasAudio = false;
            this.NaturalWidth = 0;
            this.NaturalHeight = 0;

            this.SetBuffering(true);
            this.SetState(VideoPlayerState.Stopped);

            var result = new TaskCompletionSource<object>(userState);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (open == this.openCount)
                {
                    this.SetBuffering(false);
                }

                result.SetResult(null);
                callback?.Invoke(result.Task);
            }));

            return result.Task;
        }

        public void EndOpen(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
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
