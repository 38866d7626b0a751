/*
 * A read-only string setting that also exposes a minimum Version for Vmd2.
 */
using System;

using Common.Settings;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2;

internal interface IMinAcapVmd2Setting : IReadSetting<string>
{
    Version MinVersion { get; }
}
