/*
 * Extends the stream-profile parameters with ones that request motion-detection event data in the
 * stream. It adds events turned on, an event topic for the video source, a fixed frame rate, and a
 * full overview when the camera is fisheye.
 */
using System.Collections.Generic;
using System.Globalization;


namespace CameraCompanion.Media.Streaming
{
    public class MotionDetectionLiveMediaConfiguration : LiveMediaConfiguration
    {
        readonly bool isFisheyeCamera;
        readonly int videoSourceIndex;

        public MotionDetectionLiveMediaConfiguration(string cameraStreamProfileName, bool isFisheyeCamera, int videoSourceIndex)
            : base(cameraStreamProfileName)
        {
            this.videoSourceIndex = videoSourceIndex;
            this.isFisheyeCamera = isFisheyeCamera;
        }

        public override IDictionary<string, string> GetUrlStreamParameters()
        {
            var urlStreamParameters = base.GetUrlStreamParameters();

            if (isFisheyeCamera)
            {
                urlStreamParameters.Add("overview", "1"); // Create full overview for fisheye camera
            }
            // The entries are added to the base dictionary with Add, so a key that was already
            // present would throw; the base class supplies only "streamprofile".
            foreach (var eventParam in GetEventDataParameters())
            {
                urlStreamParameters.Add(eventParam);
            }

            return urlStreamParameters;
        }

        IEnumerable<KeyValuePair<string, string>> GetEventDataParameters()
        {
            yield return new KeyValuePair<string, string>("event", "on");

            // The topic index is one-based, so videoSourceIndex 0 gives "vmd3_video_1".
            var eventTopic = string.Format(CultureInfo.InvariantCulture,
                                           "onvif:RuleEngine/telvonex:VMD3/vmd3_video_{0}//.|onvif:RuleEngine/telvonex:VMD3/xinternal_1//.",
                                           (videoSourceIndex + 1));
            yield return new KeyValuePair<string, string>("eventtopic", eventTopic);

            // The frame rate is fixed at 12 whatever the stream profile says.
            yield return new KeyValuePair<string, string>("fps", "12");
        }
    }
}
