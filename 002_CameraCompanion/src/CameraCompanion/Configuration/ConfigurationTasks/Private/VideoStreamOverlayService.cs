/*
 * Reads and writes a camera's text overlay: the date/time display, a free text string, its formats
 * and a background color, all addressed by the camera's video source index. Reading fetches eight
 * parameters in one request and maps them to OverlaySettings. Writing builds a parameter
 * collection from OverlaySettings, sends it in one request, and turns the known failures into a
 * ConfigurationStatus for the builder. Date formats pass through the date format converter in both
 * directions, so the caller works with the "YYYY-MM-DD" style.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    class VideoStreamOverlayService : IVideoStreamOverlayService
    {
        /// <summary>
        /// Written as the background color whenever the settings say a background is supported.
        /// </summary>
        private const string Semitransparent = "semitransparent";
        private const string Yes = "yes";
        private const string No = "no";

        private readonly IDeviceParamClient paramClient;
        private readonly ICameraConfigurationBuilder cameraConfigurationBuilder;
        private readonly IDateFormatConverter dateFormatConverter;

        public VideoStreamOverlayService(IDeviceParamClient paramClient, ICameraConfigurationBuilder cameraConfigurationBuilder, IDateFormatConverter dateFormatConverter)
        {
            Parameter.RequiresNotNull(paramClient, "paramClient");
            Parameter.RequiresNotNull(cameraConfigurationBuilder, "cameraConfigurationBuilder");
            Parameter.RequiresNotNull(dateFormatConverter, "DateFormatConverter");

            this.paramClient = paramClient;
            this.cameraConfigurationBuilder = cameraConfigurationBuilder;
            this.dateFormatConverter = dateFormatConverter;
        }

        /// <summary>
        /// Only the four listed exception types become statuses. Any other exception propagates to
        /// the caller.
        /// </summary>
        public async Task<CameraConfiguration> SetVideoStreamOverlayAsync(Camera camera, CameraConfiguration cameraConfiguration, OverlaySettings overlaySettings)
        {
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(cameraConfiguration, "cameraConfiguration");
            Parameter.RequiresNotNull(overlaySettings, "overlaySettings");
            
            Log.Info("Begin set overlay parameters on camera: {0}", camera.SerialNumber);
            ConfigurationStatus status;
            try
            {
                await SetOverlayParamsAsync(camera, overlaySettings);
                status = ConfigurationStatus.Ok;
            }
            catch (CameraRemovedException)
            {
                Log.Warn("{0} has been removed", camera.SerialNumber);
                status = ConfigurationStatus.Error;
            }
            catch (InvalidCredentialsException)
            {
                Log.Warn("Wrong username or password on: {0}", camera.SerialNumber);
                status = ConfigurationStatus.InvalidCredentials;
            }
            catch (NoContactException)
            {
                Log.Warn("Could not contact {0}", camera.SerialNumber);
                status = ConfigurationStatus.NoContact;
            }
            catch (VapixProtocolException e)
            {
                Log.Warn("Protocol error on: {0}, Exception: {1}", camera.SerialNumber, e);
                status = ConfigurationStatus.Error;
            }

            // Build a new configuration from the status
            var cameraConfigurationInfo = new ConfigurationInfo(cameraConfiguration, status);
            return cameraConfigurationBuilder.BuildCameraConfiguration(cameraConfigurationInfo);
        }

        /// <summary>
        /// Unlike the setter, no exceptions are caught here, so contact, credential and protocol
        /// failures reach the caller through the returned task.
        /// </summary>
        public Task<OverlaySettings> GetOverlaySettingsAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera, "camera");
            
            Log.Info("Begin get overlay settings on camera: {0}", camera.SerialNumber);
            return GetOverlayParamsAsync(camera).Then(overlayParams => CreateOverlaySettings(camera, overlayParams));
        }

        private OverlaySettings CreateOverlaySettings(Camera camera, NameValueCollection overlayParams)
        {
            // Date/time counts as shown only when both clock and date are "yes", so a camera with
            // just one enabled reads as false. Background support is inferred solely from the
            // BGColor parameter being present in the reply.
            var showOverlayDateTime = overlayParams[Image.I(camera.VideoSourceIndex).Text.ClockEnabled] == Yes &&
                                      overlayParams[Image.I(camera.VideoSourceIndex).Text.DateEnabled] == Yes;
            var backgroundSupported = overlayParams[Image.I(camera.VideoSourceIndex).Text.BGColor] != null;

            // When the camera's own date format is not enabled, the date format is an empty
            // string. The time format is taken as read and is null if absent.
            var dateFormat = overlayParams[Image.OwnDateFormatEnabled] == Yes ? dateFormatConverter.FromCameraFormat(overlayParams[Image.OwnDateFormat]) : string.Empty; 
            var timeFormat = overlayParams[Image.TimeFormat];
            // Stays null when text is disabled, even if the camera still holds a string.
            string overlayText = null;
            if (overlayParams[Image.I(camera.VideoSourceIndex).Text.TextEnabled] == Yes)
            {
                overlayText = overlayParams[Image.I(camera.VideoSourceIndex).Text.String];
            }

            return new OverlaySettings(overlayText, showOverlayDateTime, dateFormat, timeFormat, backgroundSupported);
        }

        /// <summary>
        /// Date and clock are always written together with the same value. Formats, the text string
        /// and the background are added only when their setting applies; otherwise their camera
        /// values are left as they are. For example, ShowDateTime false, ShowOverlayText true with
        /// text "Gate", and no background support give DateEnabled no, ClockEnabled no, TextEnabled
        /// yes and String "Gate".
        /// </summary>
        private NameValueCollection BuildNameValueCollection(Camera camera, OverlaySettings overlaySettings)
        {
            var parameters = new NameValueCollection()
            {
                {Image.I(camera.VideoSourceIndex).Text.DateEnabled, overlaySettings.ShowDateTime ? Yes : No},
                {Image.I(camera.VideoSourceIndex).Text.ClockEnabled, overlaySettings.ShowDateTime ? Yes : No}
            };

            if (overlaySettings.ShowDateTime)
            {
                // Converted to camera notation, so "YYYY-MM-DD" is sent as "%Y-%m-%d". Enabling
                // the own date format makes the camera use it.
                parameters.Add(Image.OwnDateFormat, dateFormatConverter.ToCameraFormat(overlaySettings.DateFormat));
                parameters.Add(Image.TimeFormat, overlaySettings.TimeFormat);
                parameters.Add(Image.OwnDateFormatEnabled, Yes);
            }

            parameters.Add(Image.I(camera.VideoSourceIndex).Text.TextEnabled, overlaySettings.ShowOverlayText ? Yes : No);
            if (overlaySettings.ShowOverlayText)
            {
                parameters.Add(Image.I(camera.VideoSourceIndex).Text.String, overlaySettings.OverlayText);
            }

            // The background is never turned off here, only set to semitransparent when supported.
            if (overlaySettings.BackgroundColorSupported)
            {
                parameters.Add(Image.I(camera.VideoSourceIndex).Text.BGColor, Semitransparent);
            }

            return parameters;
        }
        
        private Task SetOverlayParamsAsync(Camera camera, OverlaySettings overlaySettings)
        {
            Log.Info("Set overlay parameters, Display date/time {0}, text: {1}", overlaySettings.ShowDateTime, overlaySettings.OverlayText);
            var parameters = BuildNameValueCollection(camera, overlaySettings);
            // The device is built from the camera's address, port and credentials rather than via
            // ToVapixDevice as in the read path.
            var device = new VapixDevice(camera.Address, camera.Port, camera.Credentials);
            return paramClient.SetParametersAsync(device, parameters);
        }

        private Task<NameValueCollection> GetOverlayParamsAsync(Camera camera)
        {
            // BGColor is requested only so that CreateOverlaySettings can detect background
            // support from its presence.
            var parameters = new[]
            {
                Image.I(camera.VideoSourceIndex).Text.ClockEnabled,
                Image.I(camera.VideoSourceIndex).Text.DateEnabled,
                Image.I(camera.VideoSourceIndex).Text.TextEnabled,
                Image.I(camera.VideoSourceIndex).Text.String,
                Image.I(camera.VideoSourceIndex).Text.BGColor,
                Image.OwnDateFormat,
                Image.OwnDateFormatEnabled,
                Image.TimeFormat
            };

            return paramClient.GetParametersAsync(camera.ToVapixDevice(), parameters);
        }

        
    }
}
