/*
 * Base for dialog view models with a help action: each subclass supplies a fixed help id, and
 * ShowHelp logs that id and asks the help service to open the topic for this dialog.
 */
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Help;

namespace CameraCompanion.Controls
{
    public abstract class HelpEnabledDialogViewModelBase : ExtendedDialogViewModelBase
    {
        private readonly HelpId helpId;
        private readonly IHelpService helpService;

        protected HelpEnabledDialogViewModelBase(HelpId helpId, IHelpService helpService)
        {
            this.helpService = helpService;
            this.helpId = helpId;
        }

        protected override void ShowHelp()
        {
            Log.Info("ControlEvent - show help id: {0}", helpId);
            helpService.ShowHelp(this, helpId);
        }
    }
}
