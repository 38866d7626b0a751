/*
 * Internal app link item that exposes a command to show the app's web page.
 */
using Telvonex.UI.Mvvm;
using System.Windows.Input;

namespace CameraCompanion.Components.WebApps.Private
{
    internal interface IAppLinkItemViewModel : IViewModelBase
    {
        ICommand ShowAppWebPageCommand { get; }
    }
}
