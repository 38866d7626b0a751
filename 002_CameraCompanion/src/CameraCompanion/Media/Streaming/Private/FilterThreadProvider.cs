/*
 * Builds filter threads that pull media from a server over RTSP carried on HTTP and push each
 * frame through a chain of write filters. Each Create method assembles its chain from the sink
 * backward, setting every filter's Output to the next filter toward the data channel or the
 * caller's output filter. It then passes the head of the chain to BuildRtspClientFilters, which
 * derives the HTTP connection settings and initializes the RTSP client on the thread. Playback and
 * recording threads go through BuildLocalStorageRtspFilters first, which adds a Range header when
 * a start time is given.
 */
namespace CameraCompanion.Media.Streaming.Private
{
    using System;
    using System.Globalization;
    using Telvonex.Core.Contracts;
    using Telvonex.MediaStreaming;
    using Telvonex.MediaStreaming.DataStreaming;
    using Telvonex.MediaStreaming.Protocols.Rtsp;
    using Telvonex.MediaStreaming.RtspClient;
    using Telvonex.MediaStreaming.RtspClient.HttpConnection;
    using Telvonex.MediaStreaming.ServerClientConnection;
    using StreamingSessions;

    internal class FilterThreadProvider : IFilterThreadProvider
    {
        /// <summary>
        /// Byte buffer size passed to every ByteFilterThread created here.
        /// </summary>
        private const int MediaDataBufferSize = 8192;

        private const int DefaultHttpPort = 80;

        /// <summary>
        /// Queue limit for each VideoAudioInterleaver in the playback and recording chains.
        /// </summary>
        private const int VideoAudioInterleaverMaxQueueLength = 500;

        // Playback buffer is the amount of stream data sent from server
        // before actual playback (frame display) occurs.
        private static readonly TimeSpan PlaybackBufferSize = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Passed as the stream start time for every playback and recording client; live threads
        /// pass none, so the default null is used.
        /// </summary>
        private static readonly DateTime PlaybackStartTimestamp = DateTime.MinValue;

        /// <summary>
        /// Only used when a playback start time is given, as the threshold for
        /// MediaStartTimeVerifier.
        /// </summary>
        private static readonly TimeSpan StartTimeWarnThreshold = TimeSpan.FromSeconds(33);

        /// <summary>
        /// Product name and version joined by "/", sent both in the RTSP session parameters and in
        /// the HTTP connection configuration.
        /// </summary>
        private readonly string productName;

        private readonly IMediaStreamingConfigurationSetting mediaStreamingConfigurationSetting;

        private readonly IRtspUrlBuilder rtspUrlBuilder;

        /// <summary>
        /// Read once at construction, whereas the connect timeouts and the RTP sequence gap are
        /// read from the setting each time a thread is built.
        /// </summary>
        private readonly int maxNumberBufferedFrames;

        /// <summary>
        /// The URL builder provider is invoked once here, so every thread built by this instance
        /// uses the same builder.
        /// </summary>
        public FilterThreadProvider(global::Common.Settings.IProductNameSetting productNameSetting, global::Common.Settings.IProductVersion productVersion, IMediaStreamingConfigurationSetting mediaStreamingConfigurationSetting, Func<IRtspUrlBuilder> rtspUrlBuilderProvider)
        {
            Parameter.RequiresNotNull(mediaStreamingConfigurationSetting, nameof(mediaStreamingConfigurationSetting));
            Parameter.RequiresNotNull(rtspUrlBuilderProvider, nameof(rtspUrlBuilderProvider));

            this.mediaStreamingConfigurationSetting = mediaStreamingConfigurationSetting;
            var configuration = this.mediaStreamingConfigurationSetting.Value;
            this.maxNumberBufferedFrames = configuration.MaxNumberBufferedFrames;

            this.rtspUrlBuilder = rtspUrlBuilderProvider();
            // For example, a name of "App" and a version of "1.0" give "App/1.0".
            this.productName = productNameSetting.Value + ProductNameVersionDelimiter + productVersion.Value;
        }

        private const string ProductNameVersionDelimiter = "/";

        /// <summary>
        /// Frames from the RTSP client flow through dataRateFilter, asynchronousFrameBuffer,
        /// streamInfoWriter, videoInfoReceiver, endOfStreamFrameWriter and mediaFrameSerializer to
        /// dataChannelWriter, which also receives the receiverStopped callback.
        /// </summary>
        public IFilterThread CreateLiveThread(MediaServerInformation serverInformation, ILiveMediaConfiguration liveMediaConfiguration, IExtendedDataChannel dataChannel, Action receiverStopped, Action<DataRate> updateDataRateAction, Action<VideoInformation> videoInfoAction)
        {
            Parameter.RequiresNotNull(serverInformation, nameof(serverInformation));
            Parameter.RequiresNotNull(liveMediaConfiguration, nameof(liveMediaConfiguration));
            Parameter.RequiresNotNull(dataChannel, nameof(dataChannel));
            Parameter.RequiresNotNull(receiverStopped, nameof(receiverStopped));

            var uri = this.rtspUrlBuilder.CreateLiveUrl(
                serverInformation.Address,
                serverInformation.HttpPort,
                serverInformation.VideoSourceIndex,
                liveMediaConfiguration);

            // Live threads run at Normal priority; playback threads use AboveNormal.
            var filterThread = new ByteFilterThread(System.Threading.ThreadPriority.Normal, MediaDataBufferSize)
            {
                ThreadName = GetFilterThreadName(serverInformation, "LiveView"),
            };

            var dataChannelWriter = new DataChannelWriter(dataChannel, receiverStopped);
            var mediaFrameSerializer = new MediaFrameSerializer { Output = dataChannelWriter };
            var endOfStreamFrameWriter = new EndOfStreamFrameWriter { Output = mediaFrameSerializer };
            var videoInfoReceiver = new VideoInfoReceiver { Output = endOfStreamFrameWriter };
            // The handler unsubscribes itself on its first call, so videoInfoAction is invoked for
            // the first video info event of this thread only.
            videoInfoReceiver.VideoInfoReceived += OneTimeEventHandlerWhenDiscardedOccurs(videoInfoAction, videoInfoReceiver);
            var streamInfoWriter = new StreamInfoWriter { Output = videoInfoReceiver };
            // Buffers up to maxNumberBufferedFrames frames between the data rate measurement and
            // the rest of the chain.
            var asynchronousFrameBuffer = new AsynchronousFrameBuffer(this.maxNumberBufferedFrames) { Output = streamInfoWriter };
            var dataRateFilter = new DataRateFilter(new DataRateCalculator(), updateDataRateAction) { Output = asynchronousFrameBuffer };

            var networkCredential = serverInformation.Credentials;
            // No Range header is sent for live streams.
            var sessionParameters = new RtspClientSessionParameters(uri, this.productName, null, false, null, false);
            // With no stream start time the client gets a null start and the default frame rate of
            // 30.
            this.BuildRtspClientFilters(filterThread, uri, dataRateFilter, networkCredential, sessionParameters, ClockDriftSettings.Inactive);

            return filterThread;
        }

        /// <summary>
        /// Both frame rate arguments must be positive: frameRateLimit becomes the limiter's target
        /// and frameRate the RTSP client's default frame rate.
        /// </summary>
        public IFilterThread CreatePlaybackThread(MediaServerInformation serverInformation, PlaybackConfiguration playbackConfiguration, DateTime? startTime, IExtendedDataChannel dataChannel, Action receiverStopped, Action<VideoInformation> videoInfoAction, double frameRateLimit, double frameRate)
        {
            Parameter.RequiresNotNull(serverInformation, nameof(serverInformation));
            Parameter.RequiresNotNull(playbackConfiguration, nameof(playbackConfiguration));
            Parameter.RequiresNotNull(dataChannel, nameof(dataChannel));
            Parameter.RequiresNotNull(receiverStopped, nameof(receiverStopped));
            Parameter.Requires(frameRateLimit > 0, "Frame rate limit must be greater than 0");
            Parameter.Requires(frameRate > 0, "Frame rate can not be less or equal to 0");

            // The URL is built from the recording identifier; VideoSourceIndex only appears in the
            // thread name.
            var uri = this.rtspUrlBuilder.CreatePlaybackUrl(
                serverInformation.Address,
                serverInformation.HttpPort,
                playbackConfiguration.RecordingIdentifier, true);

            var filterThread = new ByteFilterThread(System.Threading.ThreadPriority.AboveNormal, MediaDataBufferSize)
            {
                ThreadName = GetFilterThreadName(serverInformation, "Playback"),
            };

            var dataChannelWriter = new DataChannelWriter(dataChannel, receiverStopped);
            var mediaFrameSerializer = new MediaFrameSerializer { Output = dataChannelWriter };
            var endOfStreamFrameWriter = new EndOfStreamFrameWriter { Output = mediaFrameSerializer };
            var videoInfoReceiver = new VideoInfoReceiver { Output = endOfStreamFrameWriter };
            videoInfoReceiver.VideoInfoReceived += OneTimeEventHandlerWhenDiscardedOccurs(videoInfoAction, videoInfoReceiver);

            // Playback duration, initial position and the 4 second PlaybackBufferSize are given to
            // StreamInfoWriter.
            var streamInfoWriter = new StreamInfoWriter(
                playbackConfiguration.Duration,
                playbackConfiguration.InitialPosition,
                1,
                PlaybackBufferSize)
                {
                    Output = videoInfoReceiver
                };

            IMediaFrameWriteFilter mediaFrameWriteFilter;
            // With a start time, the verifier and pre-roller sit between the rate limiter and
            // streamInfoWriter; without one, the limiter writes straight into streamInfoWriter.
            if (startTime.HasValue)
            {
                var framePreRoller = new FramePreRoller(startTime.Value) { Output = streamInfoWriter };

                mediaFrameWriteFilter = new MediaStartTimeVerifier(startTime.Value, StartTimeWarnThreshold)
                {
                    Output = framePreRoller
                };
            }
            else
            {
                mediaFrameWriteFilter = streamInfoWriter;
            }

            // Frames reach the rate limiter only after the interleaver, so limiting sees frames in
            // interleaved order.
            var limitFrameRateFilter = new LimitFrameRateFilter(new MediaFrameRateLimiter(0.03, 0.3), frameRateLimit)
            {
                Output = mediaFrameWriteFilter
            };
            var interleaver = new VideoAudioInterleaver(VideoAudioInterleaverMaxQueueLength) { Output = limitFrameRateFilter };
            // startTime is forwarded so a Range header can be built, and frameRate becomes the
            // client's default frame rate.
            this.BuildLocalStorageRtspFilters(filterThread, uri, interleaver, serverInformation.Credentials, startTime, frameRate);
            return filterThread;
        }

        /// <summary>
        /// Frames flow from the client, through AudioDiscarder when discardAudio is true, then
        /// through the interleaver and videoInfoReceiver into outputFilter; startTime is not
        /// nullable here, so a Range header spanning startTime to stopTime is always sent.
        /// </summary>
        public IFilterThread CreateRecordingOutputThread(MediaServerInformation serverInformation, string recordingIdentifier, DateTime startTime, DateTime stopTime, IMediaFrameWriteFilter outputFilter, string threadType, double frameRate = 30F, bool discardAudio = false)
        {
            Parameter.RequiresNotNull(serverInformation, nameof(serverInformation));
            Parameter.RequiresNotNull(recordingIdentifier, nameof(recordingIdentifier));
            Parameter.Requires(frameRate > 0, "The recording frame rate cannot be less or equal to zero");
            Parameter.RequiresNotNull(outputFilter, nameof(outputFilter));
            Parameter.RequiresNotNullOrWhiteSpace(threadType, nameof(threadType));

            var uri = this.rtspUrlBuilder.CreatePlaybackUrl(serverInformation.Address, serverInformation.HttpPort, recordingIdentifier, true);

            var filterThread = new ByteFilterThread(System.Threading.ThreadPriority.Normal, MediaDataBufferSize)
            {
                ThreadName = GetFilterThreadName(serverInformation, threadType)
            };

            var videoInfoReceiver = new VideoInfoReceiver { Output = outputFilter };
            var interleaver = new VideoAudioInterleaver(VideoAudioInterleaverMaxQueueLength) { Output = videoInfoReceiver };
            // The AudioDiscarder outputs into the interleaver, so choosing it as the chain head
            // only adds one stage in front.
            IMediaFrameWriteFilter mediaFrameWriteFilter = new AudioDiscarder() {Output = interleaver };

            BuildLocalStorageRtspFilters(filterThread, uri, discardAudio ? mediaFrameWriteFilter : interleaver, serverInformation.Credentials, startTime, frameRate, stopTime);

            return filterThread;
        }

        /// <summary>
        /// Returns a event handler that will remove itself when invoked for the first time.
        /// </summary>
        private static EventHandler<VideoInfoEventArgs> OneTimeEventHandlerWhenDiscardedOccurs(Action<VideoInformation> videoInfoAction, VideoInfoReceiver videoInfoReceiver)
        {
            // Declared and assigned null first so the lambda can refer to its own delegate when
            // unsubscribing.
            EventHandler<VideoInfoEventArgs> videoInfoReceivedHandler = null;
            videoInfoReceivedHandler = (s, e) =>
                {
                    videoInfoAction(new VideoInformation(e.VideoInfo.TransformationMatrix.Elements));
                    videoInfoReceiver.VideoInfoReceived -= videoInfoReceivedHandler;
                };
            return videoInfoReceivedHandler;
        }

        /// <summary>
        /// stopTime only affects the request when startTime has a value, because it is used solely
        /// in the RangeHeader.
        /// </summary>
        private void BuildLocalStorageRtspFilters(ByteFilterThread filterThread, Uri playbackUrl, IMediaFrameWriteFilter mediaFrameWriteFilter, System.Net.NetworkCredential serverCredentials, DateTime? startTime, double frameRate, DateTime? stopTime = null)
        {
            RtspClientSessionParameters sessionParameters;
            if (startTime.HasValue)
            {
                var rangeHeader = new RangeHeader(startTime.Value, stopTime);
                sessionParameters = new RtspClientSessionParameters(playbackUrl, this.productName, null,
                false, rangeHeader.ToString(), false);
            }
            else
            {
                sessionParameters = new RtspClientSessionParameters(playbackUrl, this.productName, null, false, null, false);
            }

            this.BuildRtspClientFilters(filterThread, playbackUrl, mediaFrameWriteFilter, serverCredentials,
                sessionParameters, ClockDriftSettings.Inactive, PlaybackStartTimestamp, frameRate);
        }

        private void BuildRtspClientFilters(ByteFilterThread filterThread, Uri rtspUrl, IMediaFrameWriteFilter mediaFrameWriteFilter, System.Net.NetworkCredential serverCredentials, RtspClientSessionParameters sessionParameters, ClockDriftSettings clockDriftSettings, DateTime? streamStartTime = null, double defaultFrameRate = 30)
        {
            var httpBuilder = new UriBuilder(rtspUrl) { Scheme = HttpUrlScheme, Query = string.Empty, Fragment = string.Empty };
            var httpUri = httpBuilder.Uri;
            // Connect and keep-alive timeouts are read from the current setting value on each
            // build.
            var httpConnectionConfig = new HttpConnectionConfiguration(httpUri, serverCredentials, this.mediaStreamingConfigurationSetting.Value.ConnectTimeout, this.mediaStreamingConfigurationSetting.Value.KeepConnectionTimeout, this.productName, false, null, null);
            var httpRtspClientConfiguration = new HttpRtspClientConfiguration(sessionParameters, httpConnectionConfig, clockDriftSettings, this.mediaStreamingConfigurationSetting.Value.MaxRtpSequenceNumberGap, streamStartTime, null, false, defaultFrameRate);
            // The thread, chain head and configuration are handed over together; the returned
            // filterThread carries the client built here.
            HttpRtspClientInitializer.InitializeHttpRtspClient(filterThread, mediaFrameWriteFilter, httpRtspClientConfiguration);
        }

        private const string HttpUrlScheme = "http";

        /// <summary>
        /// Port 80 is omitted from the name: address cam1, source 2, type LiveView gives
        /// "cam1/2_LiveView" on port 80 and "cam1:8080/2_LiveView" on port 8080.
        /// </summary>
        private static string GetFilterThreadName(MediaServerInformation serverInformation, string threadType)
        {
            return serverInformation.HttpPort == DefaultHttpPort
                       ? string.Format(CultureInfo.InvariantCulture, "{0}/{1}_{2}", serverInformation.Address, serverInformation.VideoSourceIndex, threadType)
                       : string.Format(CultureInfo.InvariantCulture, "{0}:{1}/{2}_{3}", serverInformation.Address, serverInformation.HttpPort, serverInformation.VideoSourceIndex, threadType);
        }
    }
}
