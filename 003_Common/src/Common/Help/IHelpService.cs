/*
 * Contract for showing help for a HelpId, passing the owning view model.
 */
using Telvonex.UI.Mvvm;

namespace Common.Help
{
    public interface IHelpService
    {
        void ShowHelp(IViewModelBase owner, HelpId helpId);
    }
}
