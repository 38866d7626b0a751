/*
 * Adds no members; it only passes the base class a fixed help id and the given help service.
 */
using Common.Help;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal class ConfigurationErrorDialogViewModel : HelpEnabledDialogViewModelBase, IConfigurationErrorDialogViewModel
    {
        public ConfigurationErrorDialogViewModel(IHelpService helpService)
            : base(HelpId.configuration_error_dialog, helpService)
        {
        }
    }
}
