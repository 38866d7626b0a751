/*
 * Builds names for LED action rules: one base name, and one name per disk id.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal interface ILedActionRuleNameBuilder
    {
        string GetLedActionRuleName(string diskId);
        string GetLedActionRuleBaseName();
    }
}
