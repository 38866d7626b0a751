using System.Globalization;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// The names of the action rules that light a camera's status LED when one of its disks is lost: the setting's base name
    /// and the disk's id (ACC_LED_SD_DISK, ACC_LED_NetworkShare).
    /// </summary>
    internal class LedActionRuleNameBuilder : ILedActionRuleNameBuilder
    {
        private readonly ILedActionRuleNameSetting ledActionRuleNameSetting;

        public LedActionRuleNameBuilder(ILedActionRuleNameSetting ledActionRuleNameSetting)
        {
            this.ledActionRuleNameSetting = ledActionRuleNameSetting;
        }

        public string GetLedActionRuleName(string diskId)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1}", GetLedActionRuleBaseName(), diskId);
        }

        public string GetLedActionRuleBaseName()
        {
            return ledActionRuleNameSetting.Value;
        }
    }
}
