/*
 * A read-only string setting; this empty interface only gives it a type of its own.
 */
using Common.Settings;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    public interface INtpServerSetting : IReadSetting<string>
    {
    }
}
