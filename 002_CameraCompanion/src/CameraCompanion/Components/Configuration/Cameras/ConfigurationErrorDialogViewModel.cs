/*
 * Dialog view model whose help action opens the troubleshooting help topic through the
 * help-enabled base class.
 */
using Common.Help;
using CameraCompanion.Controls;

namespace CameraCompanion.Components.Configuration.Cameras
{
    public class ConfigurationErrorDialogViewModel : HelpEnabledDialogViewModelBase, IConfigurationErrorDialogViewModel
    {
        public ConfigurationErrorDialogViewModel(IHelpService helpService) : base(HelpId.Troubleshooting, helpService)
        {
        }
    }
}
