/*
 * Read-write application setting holding the last update check time, compared against the current
 * UTC time.
 */
using System;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    public interface IUpdateCheckPerformedSetting : IApplicationSetting<DateTime>, IReadWriteSetting<DateTime>
    {
    }
}
