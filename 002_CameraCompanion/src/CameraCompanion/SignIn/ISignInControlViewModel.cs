/*
 * The sign-in page's view model, shown as main window content; it adds no members.
 */
using CameraCompanion.Components.ApplicationWindow;

namespace CameraCompanion.SignIn
{
    internal interface ISignInControlViewModel : IMainWindowContent
    {
    }
}
