/*
 * Derives default stream profile names and default high and low quality StreamProfile objects for
 * a camera. Names for all four profile kinds follow one rule based on port count, view count and
 * video source index. The camera overloads only read those three values from a VapixCamera. Motion
 * and continuous prefixes are fixed strings. High and low prefixes and profile fields come from
 * two injected settings objects.
 */
using System.Collections.Specialized;
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Media.StreamProfiles.Resolutions;
namespace CameraCompanion.Media.StreamProfiles
{
    /// <summary>
    /// Each name method exists twice: once taking a VapixCamera, and once taking the three naming
    /// inputs directly, so a name can be computed without a camera object.
    /// </summary>
    public interface IStreamProfileSettingsService
    {
        string DefaultMotionProfileNamePrefix { get; }
        string DefaultContinuousProfileNamePrefix { get; }
        string GetDefaultHighProfileName(VapixCamera camera);
        string GetDefaultLowProfileName(VapixCamera camera);
        string GetDefaultMotionProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex);
        string GetDefaultContinuousProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex);
        string GetDefaultHighProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex);
        string GetDefaultLowProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex);
        string GetDefaultHighProfileNamePrefix();
        string GetDefaultLowProfileNamePrefix();
        StreamProfile GetDefaultHighStreamProfile(VapixCamera camera);
        StreamProfile GetDefaultLowStreamProfile(VapixCamera camera);
        string GetDefaultMotionProfileName(VapixCamera camera);
        string GetDefaultContinuousProfileName(VapixCamera camera);
        int GetDefaultHighStreamProfileFrameRate();
        int GetDefaultLowStreamProfileFrameRate();
    }

    public class StreamProfileSettingsService : IStreamProfileSettingsService
    {
        /// <summary>
        /// Read through Value on every call; this class caches nothing from them.
        /// </summary>
        private readonly IDefaultStreamProfileHighQualitySetting defaultHighQualitySetting;
        private readonly IDefaultStreamProfileLowQualitySetting defaultLowQualitySetting;

        public StreamProfileSettingsService(IDefaultStreamProfileHighQualitySetting defaultHighQualitySetting, IDefaultStreamProfileLowQualitySetting defaultLowQualitySetting)
        {
            this.defaultHighQualitySetting = defaultHighQualitySetting;
            this.defaultLowQualitySetting = defaultLowQualitySetting;
        }

        public string DefaultMotionProfileNamePrefix
        {
            // Fixed here, unlike the high and low prefixes, which come from the settings'
            // NamePrefix.
            get { return "ACC_Motion"; }
        }

        public string DefaultContinuousProfileNamePrefix
        {
            get { return "ACC_Continuous"; }
        }

        public string GetDefaultHighProfileName(VapixCamera camera)
        {
            return GetDefaultHighProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, camera.VideoSourceIndex);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "videoSourceIndex+1",
            Justification = "We know that videoSourceIndex will not overflow")]
        public string GetDefaultHighProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex)
        {
            // A single-port device always gets the bare prefix. A multi-port, single-view device
            // gets a one-based number, so index 0 gives the prefix plus 1 and index 2 gives the
            // prefix plus 3. A multi-view device keeps the bare prefix only for index 0.
            return (isMultiplePortDevice && (!isMultipleViewDevice || videoSourceIndex != 0))
                ? GetDefaultHighProfileNamePrefix() + (videoSourceIndex + 1)
                : GetDefaultHighProfileNamePrefix();
        }

        public string GetDefaultLowProfileName(VapixCamera camera)
        {
            return GetDefaultLowProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, camera.VideoSourceIndex);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "videoSourceIndex+1",
            Justification = "We know that videoSourceIndex will not overflow")]
        public string GetDefaultLowProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex)
        {
            // Applies the same numbering rule as the high name, with the low prefix.
            return (isMultiplePortDevice && (!isMultipleViewDevice || videoSourceIndex != 0))
                ? GetDefaultLowProfileNamePrefix() + (videoSourceIndex + 1)
                : GetDefaultLowProfileNamePrefix();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "videoSourceIndex+1",
            Justification = "We know that videoSourceIndex will not overflow")]
        public string GetDefaultMotionProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex)
        {
            // For example, a multi-port, multi-view device gives ACC_Motion for index 0 and
            // ACC_Motion2 for index 1. A multi-port, single-view device gives ACC_Motion1 for
            // index 0.
            return (isMultiplePortDevice && (!isMultipleViewDevice || videoSourceIndex != 0))
                ? DefaultMotionProfileNamePrefix + (videoSourceIndex + 1)
                : DefaultMotionProfileNamePrefix;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "videoSourceIndex+1",
            Justification = "We know that videoSourceIndex will not overflow")]
        public string GetDefaultContinuousProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceIndex)
        {
            // Applies the same rule as the motion name, for example ACC_Continuous2 for index 1.
            return (isMultiplePortDevice && (!isMultipleViewDevice || videoSourceIndex != 0))
                ? DefaultContinuousProfileNamePrefix + (videoSourceIndex + 1)
                : DefaultContinuousProfileNamePrefix;
        }

        public string GetDefaultHighProfileNamePrefix()
        {
            return defaultHighQualitySetting.Value.NamePrefix;
        }

        public string GetDefaultLowProfileNamePrefix()
        {
            return defaultLowQualitySetting.Value.NamePrefix;
        }

        public StreamProfile GetDefaultHighStreamProfile(VapixCamera camera)
        {
            DefaultStreamProfile highQualityStreamSetting = defaultHighQualitySetting.Value;
            // The name comes from the camera naming rule. The other fields come from the
            // high-quality setting. Its resolution text is parsed, so unrecognised text becomes a
            // NamedUnknownResolution. Each call builds a new empty NameValueCollection, so
            // profiles never share one.
            return new StreamProfile(
                GetDefaultHighProfileName(camera),
                highQualityStreamSetting.Id,
                highQualityStreamSetting.Description,
                highQualityStreamSetting.FrameRate,
                VideoResolutionConverter.ParseResolution(highQualityStreamSetting.VideoResolution),
                highQualityStreamSetting.VideoEncoding,
                new NameValueCollection());
        }

        public StreamProfile GetDefaultLowStreamProfile(VapixCamera camera)
        {
            DefaultStreamProfile lowQualityStreamSetting = defaultLowQualitySetting.Value;
            // Mirrors the high profile, using the low setting and the low name rule.
            return new StreamProfile(
                GetDefaultLowProfileName(camera),
                lowQualityStreamSetting.Id,
                lowQualityStreamSetting.Description,
                lowQualityStreamSetting.FrameRate,
                VideoResolutionConverter.ParseResolution(lowQualityStreamSetting.VideoResolution),
                lowQualityStreamSetting.VideoEncoding,
                new NameValueCollection());
        }

        public string GetDefaultMotionProfileName(VapixCamera camera)
        {
            return GetDefaultMotionProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, camera.VideoSourceIndex);
        }

        public string GetDefaultContinuousProfileName(VapixCamera camera)
        {
            return GetDefaultContinuousProfileName(camera.IsMultiplePortDevice, camera.IsMultipleViewDevice, camera.VideoSourceIndex);
        }

        public int GetDefaultHighStreamProfileFrameRate()
        {
            // Reads the frame rate straight from the setting, without building a profile.
            return defaultHighQualitySetting.Value.FrameRate;
        }

        public int GetDefaultLowStreamProfileFrameRate()
        {
            return defaultLowQualitySetting.Value.FrameRate;
        }
    }
}
