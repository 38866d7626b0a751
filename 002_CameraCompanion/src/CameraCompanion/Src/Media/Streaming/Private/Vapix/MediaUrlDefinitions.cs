/*
 * Collects the constant pieces of media RTSP URLs: one format string for the base URL, plus the
 * query parameter names and values that URL builders combine into its query string.
 */
namespace CameraCompanion.Media.Streaming.Private.Vapix
{
    internal static class MediaUrlDefinitions
    {
        internal const string MediaRtspUrlFormat = "rtsp://{0}:{1}/telvonex-media/media.amp?{2}";

        internal const string CameraParameter = "camera";
        internal const string PullParameter = "pull";
        internal const string RecordingIdParameter = "recordingid";
        internal const string FrameRateParameter = "fps";
        internal const string ResolutionParameter = "resolution";
        internal const string CompressionParameter = "compression";
        internal const string RotationParameter = "rotation";
        internal const string OverviewParameter = "overview";
        internal const string ShowClockParameter = "clock";
        internal const string ShowDateParameter = "date";
        internal const string ShowTextParameter = "text";
        internal const string ShowOverlayImageParameter = "overlayimage";
        internal const string VideoCodecParameter = "videocodec";
        internal const string StreamProfileParameter = "streamprofile";
        internal const string VideoKeyFrameIntervalParameter = "videokeyframeinterval";

        /// <summary>
        /// Parameter names for the audio, analytics and event options.
        /// </summary>
        internal const string HasAudioParameter = "audio";
        internal const string AnalyticsParameter = "analytics";
        internal const string EventParameter = "event";
        internal const string EventTopicParamter = "eventtopic";

        /// <summary>
        /// Values for VideoCodecParameter.
        /// </summary>
        internal const string MjpegVideoCodecValue = "jpeg";
        internal const string Mpeg4VideoCodecValue = "mpeg4";
        internal const string H264VideoCodecValue = "h264";

        /// <summary>
        /// Values that name analytics shape types.
        /// </summary>
        internal const string BoundingBoxValue = "box";
        internal const string PolygonValue = "polygon";

        /// <summary>
        /// Format for an event topic value. {0} is filled into the first topic, and the two topic
        /// filters are joined by a vertical bar.
        /// </summary>
        internal const string Vmd3EventTopicValueFormat =
            "onvif:RuleEngine/telvonex:VMD3/vmd3_video_{0}//.|onvif:RuleEngine/telvonex:VMD3/xinternal_1//.";

        /// <summary>
        /// Kept as a string so it goes into the query unchanged.
        /// </summary>
        internal const string Vmd3FrameRateValue = "12";

        /// <summary>
        /// Switch values for on and off style parameters.
        /// </summary>
        internal const string OnValue = "on";
        internal const string DisabledValue = "0";
        internal const string EnabledValue = "1";
    }
}
