/*
 * A read-only string setting that also exposes a minimum Version for Vmd3.
 */
using System;

using Common.Settings;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

internal interface IMinAcapVmd3Setting : IReadSetting<string>
{
    Version MinVersion { get; }
}
