using Telvonex.Vapix.Disks;

namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    /// <summary>
    /// Tells whether the install will format an SD card, and whether the card holds anything that would be lost.
    /// </summary>
    public interface ISdCardFormatWarningHelper
    {
        bool ShouldDisplayFormatWarning(Disk disk);

        bool IsSdCardEmpty(Disk disk);
    }
}
