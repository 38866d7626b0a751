/*
 * Turns a storage size given in kilobytes into display text.
 */
namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    public interface IStorageSizeFormatter
    {
        string Format(long sizeInKilobytes);
    }
}
