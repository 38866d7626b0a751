/*
 * Stages reported through the install callbacks, listed from firmware download through
 * configuration to Done.
 */
namespace CameraCompanion.SetupWizard.InstallCameras
{
    public enum InstallationStatus
    {
        Download,
        DownloadCanceled,
        Upload,
        Restarting,
        FormatSdCard,
        Configuration,
        Done
    }
}
