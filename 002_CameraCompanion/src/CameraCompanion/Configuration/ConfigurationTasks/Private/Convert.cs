/*
 * Derives a disabled camera record configuration from an existing one by rebuilding it with every
 * value carried over except one constructor flag.
 */
using System;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    static class Convert
    {
        public static CameraRecordConfiguration ToDisabledConfiguration(CameraRecordConfiguration cameraRecordConfiguration)
        {
            // Every argument is read from the input except the fourth, which is fixed to false.
            // The input is not modified, and reference-typed values such as the schedules are
            // passed along rather than duplicated.
            return new CameraRecordConfiguration(cameraRecordConfiguration.RecordingType, cameraRecordConfiguration.StreamProfile, cameraRecordConfiguration.StorageId, false, cameraRecordConfiguration.Schedules, cameraRecordConfiguration.MotionDetectionWindow, cameraRecordConfiguration.ActiveScheduleIds, cameraRecordConfiguration.PreBuffer, cameraRecordConfiguration.PostBuffer, cameraRecordConfiguration.ConditionDescriptions, cameraRecordConfiguration.EnabledActionRuleNames);
        }
            
    }
}
