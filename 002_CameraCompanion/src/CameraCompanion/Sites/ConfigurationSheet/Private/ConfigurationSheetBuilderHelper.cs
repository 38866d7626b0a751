/*
 * Static helpers that turn single configuration values into the display strings used by the sheet
 * builder's cells. They cover the camera address and port, the storage kind and retention period,
 * the list of active schedule names, the motion detector kind and the audio flag. Several return
 * an empty string when data is missing or the camera status is not Ok, which leaves a blank cell
 * instead of dropping it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Telvonex.Core.Extensions;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Media.Audio;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal static class ConfigurationSheetBuilderHelper
    {
        /// <summary>
        /// Port 80 is left out of the displayed address; any other port is appended after a colon.
        /// </summary>
        private const int DefaultPort = 80;
        private const string Separator = ", ";
        private const string TelvonexCamGuidAbbrevation = "..";
        private const int OneSDCard = 1;
        /// <summary>
        /// Retention values at or above this number of days are shown as the maximum-days label
        /// instead of a number.
        /// </summary>
        private const int MaxNumberOfDaysAllowedValue = 6993;

        internal static string GetAddress(string cameraAddress, int port)
        {
            Guid guid;

            string telvonexAddress = cameraAddress;
            var guidTest = telvonexAddress.Split('.');
            if (Guid.TryParse(guidTest[0], out guid))
            {
                telvonexAddress = telvonexAddress.Replace(guidTest[0], TelvonexCamGuidAbbrevation);
            }

            if (port != DefaultPort)
            {
                return "{0}:{1}".FormatUI(telvonexAddress, port);
            }
            return telvonexAddress;
        }

        /// <summary>
        /// Returns an empty string when there is no storage or no maximum age is set. A value of 30
        /// is formatted into the days text, while 7000 reaches the limit and yields the
        /// maximum-days label.
        /// </summary>
        internal static string GetKeepForText(CameraConfigurationData configurationData)
        {
            string keepForText = string.Empty;
            if (configurationData.StorageStatus != StorageStatus.NoStorage && configurationData.StorageConfiguration.CleanUpMaxAgeForDisk != null)
            {
                keepForText = configurationData.StorageConfiguration.CleanUpMaxAgeForDisk >= MaxNumberOfDaysAllowedValue
                    ? Resources.ConfigSheet_MaxDays
                    : string.Format(CultureInfo.InvariantCulture, Resources.OldestRecordingHelper_Days, configurationData.StorageConfiguration.CleanUpMaxAgeForDisk);
            }
            return keepForText;
        }

        /// <summary>
        /// Storage text is empty unless the camera status is Ok. SDCard is handled before the
        /// switch because its text depends on the slot count: exactly one slot gives a fixed label,
        /// and any other count uses the disk name.
        /// </summary>
        internal static string GetStorageText(CameraConfigurationData configurationData)
        {
            if (configurationData.Status != ConfigurationStatus.Ok)
                return string.Empty;

            if (configurationData.StorageStatus == StorageStatus.SDCard)
            {
                return configurationData.NumberOfSdCardSlotsOnDevice == OneSDCard ? Resources.ConfigSheet_OneSDCard : GetMultipleSDCardDeviceDisplayName(configurationData);
            }

            switch (configurationData.StorageStatus)
            {
                case StorageStatus.NetworkShare:
                    return Resources.CameraConfiguration_StorageNetworkShare;
                case StorageStatus.NoStorage:
                    return Resources.ConfigSheet_NoStorage;
                default:
                    return Resources.ConfigSheet_StorageError;
            }
        }

        /// <summary>
        /// Joins schedule names with a comma and a space, so schedules named Night and Weekend give
        /// "Night, Weekend", and an empty sequence yields the always-on text. The separator starts
        /// empty so that no comma comes before the first name.
        /// </summary>
        internal static string GetActiveSchedules(IEnumerable<WeeklySchedule> schedules)
        {
            if (!schedules.Any())
            {
                return Resources.RecordingSettingsSchedules_AlwaysOn;
            }

            StringBuilder sb = new StringBuilder();
            string separator = string.Empty;
            foreach (WeeklySchedule weeklySchedule in schedules)
            {
                sb.Append(separator);
                sb.Append(weeklySchedule.Name);
                separator = Separator;
            }

            return sb.ToString();
        }

        /// <summary>
        /// VideoMotion, Vmd2 and Vmd3 share one label. Any other recording type throws
        /// ArgumentException, which is why the builder calls this only for non-null, enabled motion
        /// configurations.
        /// </summary>
        internal static string GetDetector(CameraRecordConfiguration cameraRecordConfiguration)
        {
            switch (cameraRecordConfiguration.RecordingType)
            {
                case RecordingType.PirMotion:
                    return Resources.ConfigSheet_Pir;
                case RecordingType.CustomTrigger:
                    return Resources.MotionSensitivity_Custom;
                case RecordingType.VideoMotion:
                case RecordingType.Vmd2:
                case RecordingType.Vmd3:
                    return Resources.ConfigSheet_Vmd;
                default:
                    throw new ArgumentException("The specified record configuration doesn't contain a valid motion recording type");
            }
        }

        /// <summary>
        /// Any status other than Enabled yields an empty cell, not a no text.
        /// </summary>
        internal static string GetAudioStatus(CameraAudioStatus audioStatus)
        {
            return audioStatus == CameraAudioStatus.Enabled ? Resources.ConfigSheet_Yes : string.Empty;
        }

        /// <summary>
        /// A null or empty SDCardIdSuffix falls back to "1" before it is formatted into the disk
        /// name resource.
        /// </summary>
        private static string GetMultipleSDCardDeviceDisplayName(CameraConfigurationData configurationData)
        {
            var identificationNumber = configurationData.StorageConfiguration.Disk.SDCardIdSuffix;
            identificationNumber = string.IsNullOrEmpty(identificationNumber) ? "1" : identificationNumber;
            return Resources.StorageDialogViewModel_DiskName.FormatUI(identificationNumber);
        }
    }
}
