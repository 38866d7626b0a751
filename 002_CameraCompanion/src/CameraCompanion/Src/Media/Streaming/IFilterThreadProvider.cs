using System;
using Telvonex.MediaStreaming;
using Telvonex.MediaStreaming.DataStreaming;
using CameraCompanion.Media.StreamingSessions;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Creates threads that reads and process data.
    /// Depending on the ExtendedThread, the IFilterThreadProvider gets it's information from MediaServerInformation and ILiveMediaConfiguration/PlaybackConfiguration 
    /// </summary>
    public interface IFilterThreadProvider
    {
        /// <summary>
        /// Creates a filter thread for reading and processing live data.
        /// </summary>
        /// <param name="serverInformation">Additional information from the client.</param>
        /// <param name="liveMediaConfiguration">The format of the data that the client expects.</param>
        /// <param name="dataChannel">The communication channel that the client is connected to.</param>
        /// <param name="receiverStopped">Action to call when the connection with the client closes.</param>
        /// <param name="updateDataRateAction">Action to call when the data rate changes.</param>
        /// <param name="videoInfoAction">Action to call when video information changes.</param>        
        /// <returns>Returns the configured thread. </returns>
        IFilterThread CreateLiveThread(MediaServerInformation serverInformation, ILiveMediaConfiguration liveMediaConfiguration, IExtendedDataChannel dataChannel, Action receiverStopped, Action<DataRate> updateDataRateAction, Action<VideoInformation> videoInfoAction);

        /// <summary>
        /// Creates a filter thread for reading and processing recorded data.
        /// </summary>
        /// <param name="serverInformation">Additional information from the client.</param>
        /// <param name="playbackConfiguration">The format of the data that the client expects.</param>
        /// <param name="startTime">Optionally request playback to start at the specified time if recorded data is available. Playback will start at the next recorded time if the
        /// requested time is before that time. Playback may start later if no recorded data is available at the requested time.</param>
        /// <param name="dataChannel">The communication channel that the client is connected to.</param>
        /// <param name="receiverStopped">Action to call when the connection with the client closes.</param>
        /// <param name="videoInfoAction">Action to call when video information changes.</param>
        /// <param name="frameRateLimit">A target framerate limit for playback. Audio and video frames are included until a framerate of 100 frames per second are reached.</param>
        /// <param name="frameRate">The source frame rate.</param>
        /// <returns>Returns the configured thread. </returns>
        IFilterThread CreatePlaybackThread(MediaServerInformation serverInformation, PlaybackConfiguration playbackConfiguration, DateTime? startTime, IExtendedDataChannel dataChannel, Action receiverStopped, Action<VideoInformation> videoInfoAction, double frameRateLimit, double frameRate);

        /// <summary>
        /// Creates a thread for recording data.
        /// </summary>
        /// <param name="serverInformation">The additional information from the client.</param>
        /// <param name="recordingIdentifier">The recording identifier of the recording.</param>
        /// <param name="startTime">A time within the recording to start from (inclusive).</param>
        /// <param name="stopTime">A time within the recording to end with (inclusive).</param>
        /// <param name="outputFilter">The filter to send media data to. This filter will eventually call CloseOutputStreamAsync to close the output stream.</param>
        /// <param name="frameRate">The frame rate.</param>
        /// <param name="discardAudio">True to discard the audio stream; false to include it.</param>
        /// <returns>Returns the configured thread. </returns>
        IFilterThread CreateRecordingOutputThread(MediaServerInformation serverInformation, string recordingIdentifier, DateTime startTime, DateTime stopTime, IMediaFrameWriteFilter outputFilter, string threadType, double frameRate = 30, bool discardAudio = false);
    }
}
