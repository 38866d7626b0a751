using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;

using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Parameters;
// using CameraCompanion.Utilities; (no such namespace in the tree; nothing here needs it)

namespace CameraCompanion.Media.Audio.Private
{
    using Parameters = Telvonex.Vapix.Parameters;
    using Properties = Telvonex.Vapix.Parameters.Properties;

    /// <summary>   Implementation of the audio configuration service. </summary>
    internal class AudioConfigurationService : IAudioConfigurationService
    {
        private static readonly Version DemandedFirmwareVersion = new Version(5, 40, 9, 2);
        private const string Yes = "yes";
        private const string No = "no";
        private const string Aac = "aac";
        /// <summary>
        /// The audio format property is a comma-separated list. Entries are not trimmed and must
        /// equal "aac" exactly, e.g. "g711,aac" matches.
        /// </summary>
        private const char EncoderSeparator = ',';

        /// <summary>
        /// Wildcard reads return encoding and support for every audio source in one request,
        /// because the source tied to the camera is only known once the response arrives.
        /// </summary>
        private const string AudioSourcesAudioEncoding = "AudioSource.*.AudioEncoding";
        private const string AudioSourcesAudioSupport = "AudioSource.*.AudioSupport";

        private readonly IDeviceParamClient paramClient;

        /// <summary>   Initializes a new instance of the AudioConfigurationService. </summary>
        /// <param name="paramClient">  The parameter client. </param>
        public AudioConfigurationService(IDeviceParamClient paramClient)
        {
            this.paramClient = paramClient;
        }

        /// <summary>
        /// Gets audio status asynchronous.
        /// </summary>
        /// <param name="camera">   The camera to check audio enabled for. </param>
        /// <param name="ct">       A token that allows processing to be cancelled. </param>
        /// <returns>   The audio status. </returns>
        public async Task<CameraAudioStatus> GetAudioStatusAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            Log.Info(@"Getting audio configuration for camera {0}", camera);

            // One read returns every value the status needs: device-wide audio, formats, firmware,
            // the per-camera entries and all audio sources.
            NameValueCollection response = await this.paramClient.GetParametersAsync(camera.ToVapixDevice(), this.BuildGetParameters(camera), ct);
            return GetAudioStatusFromParameters(response, camera.VideoSourceIndex);
        }

        /// <summary>   Sets an audio asynchronous. </summary>
        /// <param name="camera">   The camera to set audio enabled for. </param>
        /// <param name="enabled">  True to enable the audio. </param>
        /// <param name="ct">       A token that allows processing to be cancelled. </param>
        /// <returns>   A Task. </returns>
        public Task SetAudioAsync(Camera camera, bool enabled, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            Log.Info(@"Setting audio enabled={0} on camera {1}", enabled, camera);

            VapixDevice device = camera.ToVapixDevice();

            if (enabled)
            {
                // Enabling must read first because the audio source index comes from the device.
                // The write only runs after that response has been turned into parameters.
                return
                    this.paramClient.GetParametersAsync(device, this.BuildGetParameters(camera), ct)
                        .Then(response => BuildSetAudioParameters(camera, response))
                        .Then(parameters => this.paramClient.SetParametersAsync(device, parameters, ct));
            }

            // Disabling only writes the camera's Enabled flag. The audio source's support and
            // encoding are left as they are.
            return this.paramClient.SetParametersAsync(device, BuildSetDisabledAudioParameters(camera), ct);
        }

        #region Helper methods for making parameters

        /// <summary>   Builds set disabled audio parameters. </summary>
        /// <param name="camera">   The camera to disable audio for. </param>
        /// <returns>   A NameValueCollection. </returns>
        private static NameValueCollection BuildSetDisabledAudioParameters(Camera camera)
        {
            return new NameValueCollection
            {
                { Parameters.Audio.A(camera.VideoSourceIndex).Enabled, No }
            };
        }

        /// <summary>   Builds set audio parameters. </summary>
        /// <param name="camera">   The camera to enable audio for. </param>
        /// <param name="response"> The response from reading all non-disabled summary parameters. </param>
        /// <returns>   A NameValueCollection. </returns>
        private static NameValueCollection BuildSetAudioParameters(Camera camera, NameValueCollection response)
        {
            int audioSourceIndex;
            // A missing or non-numeric source index throws, so nothing is written to the device.
            if (!int.TryParse(response[Parameters.Audio.A(camera.VideoSourceIndex).Source], out audioSourceIndex))
            {
                throw new VapixProtocolException("Error when parsing audio source index.");
            }

            // These three values are exactly the per-camera conditions
            // GetAudioStatusFromParameters checks for Enabled.
            return new NameValueCollection
            {
                { Parameters.Audio.A(camera.VideoSourceIndex).Enabled, Yes },
                { Parameters.AudioSource.A(audioSourceIndex).AudioSupport, Yes },
                { Parameters.AudioSource.A(audioSourceIndex).AudioEncoding, Aac }
            };
        }

        /// <summary>   Builds get parameters. </summary>
        /// <param name="camera">   The camera in question. </param>
        /// <returns>   The parameters to read. </returns>
        private string[] BuildGetParameters(Camera camera)
        {
            return new[]
            {
                Parameters.Audio.A(camera.VideoSourceIndex).Enabled,
                Properties.Audio.Audio,
                Properties.Audio.Format,
                Properties.Firmware.Version,
                Parameters.Audio.A(camera.VideoSourceIndex).Source,
                AudioSourcesAudioEncoding,
                AudioSourcesAudioSupport
            };
        }
        #endregion

        #region Helper methods for reading parameters

        /// <summary>   Gets audio status from parameters. </summary>
        /// <param name="response">         The response from parameter reading. </param>
        /// <param name="videoSourceIndex"> Index of the camera video source. </param>
        /// <returns>   The audio status from parameters. </returns>
        private static CameraAudioStatus GetAudioStatusFromParameters(NameValueCollection response, int videoSourceIndex)
        {
            // Precedence: NotSupported first, then OldFirmware, then Enabled/Disabled. An old
            // device without AAC reports NotSupported, not OldFirmware.
            if (!HasAacEncoder(response) || !IsDeviceAudioEnabled(response))
            {
                return CameraAudioStatus.NotSupported;
            }

            if (NeedsFirmwareUpgrade(response))
            {
                return CameraAudioStatus.OldFirmware;
            }

            return IsAudioSourceForCameraEnabled(response, videoSourceIndex) && IsCameraAudioEnabled(response, videoSourceIndex)
                ? CameraAudioStatus.Enabled
                : CameraAudioStatus.Disabled;
        }

        /// <summary>   Query if 'response' has aac encoder. </summary>
        /// <param name="response"> The response to get audio format from. </param>
        /// <returns>   True if audio source has aac encoder, false if not. </returns>
        private static bool HasAacEncoder(NameValueCollection response)
        {
            string audioFormats = response[Properties.Audio.Format];
            if (string.IsNullOrWhiteSpace(audioFormats))
            {
                return false;
            }

            // This is case-sensitive, unlike ParameterEquals.
            return audioFormats.Split(EncoderSeparator).Any(e => e.Equals(Aac));
        }

        /// <summary>   Query if the camera device audio is enabled. </summary>
        /// <param name="response"> The response to get the audio enabled, from. </param>
        /// <returns>   True if device audio enabled, false if not. </returns>
        private static bool IsDeviceAudioEnabled(NameValueCollection response)
        {
            return ParameterEquals(Yes, response[Properties.Audio.Audio]);
        }

        /// <summary>   Query if the device needs firmware upgrade. </summary>
        /// <param name="response"> The response to read the firmware version from. </param>
        /// <returns>   True if the device needs firmware upgrade, false if not. </returns>
        private static bool NeedsFirmwareUpgrade(NameValueCollection response)
        {
            Version firmwareVersion;
            // A missing or unparseable version counts as not needing an upgrade.
            return Version.TryParse(response[Properties.Firmware.Version], out firmwareVersion)
                   && firmwareVersion < DemandedFirmwareVersion;
        }

        /// <summary>   Query if audio is enabled for camera. </summary>
        /// <param name="response">         The response to get audio enabled, from. </param>
        /// <param name="videoSourceIndex"> Index of the camera video source. </param>
        /// <returns>   True if camera audio is enabled, false if not. </returns>
        private static bool IsCameraAudioEnabled(NameValueCollection response, int videoSourceIndex)
        {
            return ParameterEquals(Yes, response[Parameters.Audio.A(videoSourceIndex).Enabled]);
        }

        /// <summary>
        /// Query if the audio source index is set for this camera and if the audio for this
        /// source is enabled. 
        /// </summary>
        /// <param name="response">         The response from all non-disabled summary parameters containing all audio parameters. </param>
        /// <param name="videoSourceIndex"> Index of the camera video source. </param>
        /// <returns>   True if audio source for camera enabled, false if not. </returns>
        private static bool IsAudioSourceForCameraEnabled(NameValueCollection response, int videoSourceIndex)
        {
            int audioSource;
            // The camera's source index selects which wildcard-returned AudioSource entries are
            // checked. Both encoding and support must match.
            return int.TryParse(response[Parameters.Audio.A(videoSourceIndex).Source], out audioSource)
                   && ParameterEquals(Aac, response[Parameters.AudioSource.A(audioSource).AudioEncoding])
                   && ParameterEquals(Yes, response[Parameters.AudioSource.A(audioSource).AudioSupport]);
        }

        /// <summary>
        /// Query if the <paramref name="response"/> string matches the <paramref name="expected"/> string.
        /// Comparison is done unsensitively to case. 
        /// </summary>
        /// <param name="expected">     The expected string. </param>
        /// <param name="response">     The response string. </param>
        /// <returns>   True if the strings are equal, false if not. </returns>
        private static bool ParameterEquals(string expected, string response)
        {
            // A null response never equals the non-null constants passed here, so missing
            // parameters read as false.
            return string.Equals(response, expected, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
