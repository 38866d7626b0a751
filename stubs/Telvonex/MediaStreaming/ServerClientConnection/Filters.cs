// Stand-in for the maker's library Telvonex.MediaStreaming: the filters between a camera's stream and a streaming
// session's client (buffering, stream and video information, interleaving, the end of the stream, serialisation to the
// client's data channel).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.MediaStreaming.DataStreaming;

namespace Telvonex.MediaStreaming.ServerClientConnection
{
    // A filter with one output, set once.
    public abstract class MediaFrameFilter : IMediaFrameWriteFilter
    {
        private IMediaFrameWriteFilter output;

        public IMediaFrameWriteFilter Output
        {
            get
            {
                return output;
            }

            set
            {
                if (output != null)
                {
                    throw new InvalidOperationException("Output filter already set.");
                }

                output = value;
            }
        }

        public virtual void Start()
        {
            RequireOutput().Start();
        }

        public virtual void Stop()
        {
            RequireOutput().Stop();
        }

        public abstract void Write(MediaFrame mediaFrame);

        protected IMediaFrameWriteFilter RequireOutput()
        {
            if (output == null)
            {
                throw new InvalidOperationException("Missing output filter.");
            }

            return output;
        }
    }

    public interface IByteWriteFilter
    {
        void Start();

        void Stop();

        void Write(byte[] data);
    }

    // Writes bytes to a client's data channel; when the client is gone it says so once and drops the rest.
    public class DataChannelWriter : IByteWriteFilter
    {
        private readonly IExtendedDataChannel dataChannel;
        private readonly Action receiverStopped;
        private bool isStopped;

        public DataChannelWriter(IExtendedDataChannel dataChannel, Action receiverStopped)
        {
            this.dataChannel = dataChannel;
            this.receiverStopped = receiverStopped;
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Write(byte[] data)
        {
            if (isStopped)
            {
                return;
            }

            try
            {
                dataChannel.Write(data, 0, data.Length, CancellationToken.None);
            }
            catch (Exception e) when (e is DataStreamingException || e is OperationCanceledException || e is IOException || e is ObjectDisposedException)
            {
                Log.Info("The streaming client stopped receiving: {0}", e.Message);
                isStopped = true;
                receiverStopped();
            }
        }
    }

    // Turns frames into their wire form.
    public class MediaFrameSerializer : IMediaFrameWriteFilter
    {
        public IByteWriteFilter Output { get; set; }

        public void Start()
        {
            Output.Start();
        }

        public void Stop()
        {
            Output.Stop();
        }

        public void Write(MediaFrame mediaFrame)
        {
            Output.Write(MediaFrameFormat.ToByteArray(mediaFrame));
        }
    }

    // Ends the client's stream with an end-of-stream frame.
    public class EndOfStreamFrameWriter : MediaFrameFilter
    {
        private DateTime lastTime = DateTime.MinValue;

        public override void Stop()
        {
            RequireOutput().Write(new MediaFrame(MajorFormat.EndOfStream, lastTime, true, new byte[0]));
            base.Stop();
        }

        public override void Write(MediaFrame mediaFrame)
        {
            if (mediaFrame.StartTime > lastTime)
            {
                lastTime = mediaFrame.StartTime;
            }

            RequireOutput().Write(mediaFrame);
        }
    }

    // Writes the stream information frame before the first frame: live, or a recording's duration, initial
    // position, speed and buffer ("duration=<ticks>;position=<ticks>;speed=1;buffer=<ticks>").
    public class StreamInfoWriter : MediaFrameFilter
    {
        private readonly string streamInfo;
        private bool isWritten;

        public StreamInfoWriter()
        {
            streamInfo = "live";
        }

        public StreamInfoWriter(TimeSpan duration, TimeSpan initialPosition, double speed, TimeSpan bufferSize)
        {
            streamInfo = string.Format(CultureInfo.InvariantCulture, "duration={0};position={1};speed={2};buffer={3}", duration.Ticks, initialPosition.Ticks, speed, bufferSize.Ticks);
        }

        public override void Write(MediaFrame mediaFrame)
        {
            if (!isWritten)
            {
                isWritten = true;
                RequireOutput().Write(new MediaFrame(MajorFormat.StreamInfo, mediaFrame.StartTime, true, Encoding.UTF8.GetBytes(streamInfo)));
            }

            RequireOutput().Write(mediaFrame);
        }
    }

    // Hands frames on from a queue on a thread of its own, so that a slow client does not hold up the camera's stream;
    // when the queue is full, new frames are dropped until it has room.
    public class AsynchronousFrameBuffer : MediaFrameFilter
    {
        private readonly int maxNumberBufferedFrames;
        private BlockingCollection<MediaFrame> queue;
        private Task worker;
        private int dropped;

        public AsynchronousFrameBuffer(int maxNumberBufferedFrames)
        {
            this.maxNumberBufferedFrames = maxNumberBufferedFrames;
        }

        public override void Start()
        {
            var output = RequireOutput();
            queue = new BlockingCollection<MediaFrame>(maxNumberBufferedFrames);
            output.Start();
            var frames = queue;
            worker = Task.Factory.StartNew(() =>
            {
                foreach (var frame in frames.GetConsumingEnumerable())
                {
                    output.Write(frame);
                }
            }, TaskCreationOptions.LongRunning);
        }

        public override void Stop()
        {
            queue.CompleteAdding();
            worker.Wait();
            if (dropped > 0)
            {
                Log.Warn("{0} frames dropped: the client did not keep up.", dropped);
            }

            base.Stop();
        }

        public override void Write(MediaFrame mediaFrame)
        {
            if (!queue.TryAdd(mediaFrame))
            {
                dropped++;
            }
        }
    }

    // Marks the frames before the requested start of a playback as preroll (decoded, not shown).
    public class FramePreRoller : MediaFrameFilter
    {
        private readonly DateTime startTime;

        public FramePreRoller(DateTime startTime)
        {
            this.startTime = startTime;
        }

        public override void Write(MediaFrame mediaFrame)
        {
            if (mediaFrame.StartTime < startTime && (mediaFrame.MajorFormat == MajorFormat.Video || mediaFrame.MajorFormat == MajorFormat.Audio))
            {
                mediaFrame.IsPreroll = true;
            }

            RequireOutput().Write(mediaFrame);
        }
    }

    // Warns when the recording's first frame comes later than asked by more than the threshold.
    public class MediaStartTimeVerifier : MediaFrameFilter
    {
        private readonly DateTime startTime;
        private readonly TimeSpan warnThreshold;
        private bool isVerified;

        public MediaStartTimeVerifier(DateTime startTime, TimeSpan warnThreshold)
        {
            this.startTime = startTime;
            this.warnThreshold = warnThreshold;
        }

        public override void Write(MediaFrame mediaFrame)
        {
            if (!isVerified && mediaFrame.MajorFormat == MajorFormat.Video)
            {
                isVerified = true;
                if (mediaFrame.StartTime - startTime > warnThreshold)
                {
                    Log.Warn("The stream starts at {0:o}, {1} after the requested {2:o}.", mediaFrame.StartTime, mediaFrame.StartTime - startTime, startTime);
                }
            }

            RequireOutput().Write(mediaFrame);
        }
    }

    // Hands audio and video frames on in time order: a frame waits until one of the other kind is at least as late,
    // or until the queue is full.
    public class VideoAudioInterleaver : MediaFrameFilter
    {
        private readonly int maxQueueLength;
        private readonly List<MediaFrame> queue = new List<MediaFrame>();
        private bool hasAudio;

        public VideoAudioInterleaver(int maxQueueLength)
        {
            this.maxQueueLength = maxQueueLength;
        }

        public override void Stop()
        {
            foreach (var frame in queue.OrderBy(frame => frame.StartTime))
            {
                RequireOutput().Write(frame);
            }

            queue.Clear();
            base.Stop();
        }

        public override void Write(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat == MajorFormat.MediaType)
            {
                hasAudio = ((MediaTypeFrame)mediaFrame).MediaTypes.AudioMediaType != null;
            }

            if (!hasAudio || (mediaFrame.MajorFormat != MajorFormat.Video && mediaFrame.MajorFormat != MajorFormat.Audio))
            {
                RequireOutput().Write(mediaFrame);
                return;
            }

            queue.Add(mediaFrame);
            while (queue.Count > 0)
            {
                var first = queue.OrderBy(frame => frame.StartTime).First();
                var other = first.MajorFormat == MajorFormat.Video ? MajorFormat.Audio : MajorFormat.Video;
                if (queue.Count <= maxQueueLength && !queue.Any(frame => frame.MajorFormat == other))
                {
                    break;
                }

                queue.Remove(first);
                RequireOutput().Write(first);
            }
        }
    }

    // The video information of a stream: its transformation matrix (3x3, row by row).
    public class TransformationMatrix
    {
        public TransformationMatrix(double[] elements)
        {
            if (elements == null || elements.Length != 9)
            {
                throw new ArgumentException("A transformation matrix has 9 elements.", nameof(elements));
            }

            Elements = elements;
        }

        public static TransformationMatrix Identity => new TransformationMatrix(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });

        public double[] Elements { get; }
    }

    public class VideoInfo
    {
        public VideoInfo(TransformationMatrix transformationMatrix)
        {
            TransformationMatrix = transformationMatrix;
        }

        public TransformationMatrix TransformationMatrix { get; }

        // A video information frame holds the matrix's 9 elements as doubles.
        public static VideoInfo FromMediaFrame(MediaFrame mediaFrame)
        {
            var data = mediaFrame.GetData();
            if (mediaFrame.MajorFormat != MajorFormat.VideoInfo || data.Length != 9 * sizeof(double))
            {
                throw new MediaRuntimeException("Not a video information frame.");
            }

            var elements = new double[9];
            for (var i = 0; i < 9; i++)
            {
                elements[i] = BitConverter.ToDouble(data, i * sizeof(double));
            }

            return new VideoInfo(new TransformationMatrix(elements));
        }
    }

    public class VideoInfoEventArgs : EventArgs
    {
        public VideoInfoEventArgs(VideoInfo videoInfo)
        {
            VideoInfo = videoInfo;
        }

        public VideoInfo VideoInfo { get; }
    }
}
