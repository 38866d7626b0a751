namespace CameraCompanion.Components.Configuration.Sites.ConfigurationSheet
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using CameraCompanion.Properties;

    using Services.Components.AudioConfiguration;
    using Services.Components.Configuration.Cameras;
    using Services.Components.ConfigurationSheet;
    using Services.Components.RecordConfiguration;
    using Services.Components.RecordSchedule;

    /// <summary>
    /// Helper class for <see cref="ConfigurationSheetBuilder"/>.
    /// </summary>
    internal static class ConfigurationSheetBuilderHelper
    {
        /// <summary>
        /// Default camera port. If camera is using this port the port is not shown.
        /// </summary>
        private const int DefaultPort = 80;

        /// <summary>
        /// Separator used between name of active schedules.
        /// </summary>
        private const string Separator = ", ";

        /// <summary>
        /// Abbreviation used in place of the camera GUID in an address.
        /// </summary>
        private const string TelvonexCamGuidAbbrevation = "..";

        /// <summary>
        /// Number of days at or above which the maximum keep time is shown.
        /// </summary>
        private const int MaxNumberOfDaysAllowedValue = 6993;

        /// <summary>
        /// Gets the address and port for a given camera.
        /// When the given port is the default port, then only the address is returned.
        /// </summary>
        /// <param name="cameraAddress">The camera's address.</param>
        /// <param name="port">The camera's port.</param>
        /// <returns>the address and port for the given camera.</returns>
        internal static string GetAddress(string cameraAddress, int port)
        {
            Guid guid;
            string address = cameraAddress;
            string[] splitAddress = address.Split('.');
            if (Guid.TryParse(splitAddress[0], out guid))
            {
                // Replace changes every occurrence of the GUID text, not only the first label. For
                // example, "<guid>.host" becomes "...host".
                address = address.Replace(splitAddress[0], TelvonexCamGuidAbbrevation);
            }

            if (port != DefaultPort)
            {
                return ResourcesExtension.FormatUI("{0}:{1}", address, port);
            }

            return address;
        }

        /// <summary>
        /// Gets the keep for text.
        /// </summary>
        /// <param name="configurationData">the <see cref="CameraConfigurationData"/>.</param>
        /// <returns>the keep for text.</returns>
        internal static string GetKeepForText(CameraConfigurationData configurationData)
        {
            string keepForText = string.Empty;
            // NoStorage and a missing max age both leave the text empty. No days value is shown in
            // either case.
            if (configurationData.StorageStatus != StorageStatus.NoStorage)
            {
                if (configurationData.StorageConfiguration.CleanUpMaxAgeForDisk.HasValue)
                {
                    int keepForValue = configurationData.StorageConfiguration.CleanUpMaxAgeForDisk.Value;
                    // At or above the limit, the maximum-days text is shown in place of the
                    // number. Below it, the day count is formatted with the invariant culture.
                    keepForText = keepForValue >= MaxNumberOfDaysAllowedValue ? Resources.ConfigSheet_MaxDays : string.Format(CultureInfo.InvariantCulture, Resources.OldestRecordingHelper_Days, configurationData.StorageConfiguration.CleanUpMaxAgeForDisk);
                }
            }

            return keepForText;
        }

        /// <summary>
        /// Gets the text used to describe where recordings are stored.
        /// </summary>
        /// <param name="configurationData">The <see cref="CameraConfigurationData"/>.</param>
        /// <returns>the text.</returns>
        internal static string GetStorageText(CameraConfigurationData configurationData)
        {
            // If Status is not Ok, the storage cell is always blank, whatever the storage status.
            if (configurationData.Status != ConfigurationStatus.Ok)
            {
                return string.Empty;
            }

            string storageText;
            if (configurationData.StorageStatus == StorageStatus.SdCard)
            {
                storageText = Resources.ConfigSheet_SD;
            }
            else if (configurationData.StorageStatus == StorageStatus.NetworkShare)
            {
                storageText = Resources.CameraConfiguration_StorageNetworkShare;
            }
            else if (configurationData.StorageStatus == StorageStatus.NoStorage)
            {
                storageText = Resources.ConfigSheet_NoStorage;
            }
            else
            {
                // Any storage status other than SD card, network share or no storage is shown as a
                // storage error.
                storageText = Resources.ConfigSheet_StorageError;
            }

            return storageText;
        }

        /// <summary>
        /// Creates the text used to display selected/active schedules for a recording.
        /// </summary>
        /// <param name="schedules">A <see cref="IEnumerable{WeeklySchedule}"/> containing active schedules</param>
        /// <returns>a text containing the active schedule names. If no active schedules exist, the always on text is returned instead.</returns>
        internal static string GetActiveSchedules(IEnumerable<WeeklySchedule> schedules)
        {
            // The sequence is enumerated twice, by Any and then by the loop, so a lazy filter
            // passed in runs twice. No schedules means recording is always on.
            if (!schedules.Any())
            {
                return Resources.RecordingSettingsSchedules_AlwaysOn;
            }

            var stringBuilder = new StringBuilder();
            // The separator stays empty for the first name so no leading separator appears. For
            // example, "Night" and "Weekend" give "Night, Weekend".
            var seperator = string.Empty;
            foreach (var weeklySchedule in schedules)
            {
                stringBuilder.Append(seperator);
                stringBuilder.Append(weeklySchedule.Name);
                seperator = Separator;
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the detector text used based on recording types.
        /// </summary>
        /// <param name="cameraRecordConfiguration">The <see cref="CameraRecordConfiguration"/> containing the recording type.</param>
        /// <returns>an text of the recording type.</returns>
        internal static string GetDetector(CameraRecordConfiguration cameraRecordConfiguration)
        {
            string detector = string.Empty;
            // Mode1 and Mode4 both show the VMD text. An unlisted recording type gives an empty
            // string instead of throwing.
            switch (cameraRecordConfiguration.RecordingType)
            {
                case RecordingType.Mode1:
                    detector = Resources.ConfigSheet_Vmd;
                    break;
                case RecordingType.Mode2:
                    detector = Resources.ConfigSheet_Pir;
                    break;
                case RecordingType.Mode4:
                    detector = Resources.ConfigSheet_Vmd;
                    break;
                case RecordingType.Mode3:
                    detector = Resources.MotionSensitivity_Custom;
                    break;
            }

            return detector;
        }

        /// <summary>
        /// Gets the audio status for a <see cref="CameraAudioStatus"/>.
        /// </summary>
        /// <param name="audioStatus">The <see cref="CameraAudioStatus"/>.</param>
        /// <returns>the text.</returns>
        internal static string GetAudioStatus(CameraAudioStatus audioStatus)
        {
            // Only Yes produces text. Every other audio status gives a blank cell rather than
            // "No".
            if (audioStatus != CameraAudioStatus.Yes)
            {
                return string.Empty;
            }

            return Resources.ConfigSheet_Yes;
        }
    }
}
