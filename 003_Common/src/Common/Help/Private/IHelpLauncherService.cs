/*
 * Internal contract that shows help from one HelpDialogParameters object.
 */
using Telvonex.UI.Controls.HelpViewer;

namespace Common.Help.Private
{
    internal interface IHelpLauncherService
    {
        void ShowHelp(HelpDialogParameters parameters);
    }
}
