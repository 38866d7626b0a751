/*
 * Builds RTSP URIs from a host address and an HTTP port. Live URIs use a video source index and
 * the live configuration parameters; playback URIs use a recording identifier and can optionally
 * be built in pull mode.
 */
using System;

namespace CameraCompanion.Media.Streaming.Private
{
    internal interface IRtspUrlBuilder
    {
        Uri CreateLiveUrl(string address,
            int httpPort,
            int videoSourceIndex,
            ILiveMediaConfiguration liveMediaConfiguration);

        Uri CreatePlaybackUrl(string address,
            int httpPort,
            string recordingIdentifier,
            bool pull = false);
    }
}
