/*
 * An extended dialog view model that adds no members of its own.
 */
using Telvonex.UI.Mvvm;

namespace CameraCompanion.LogIn.Private
{
    internal interface IClientNeedUpgradeWarningViewModel : IExtendedDialogViewModelBase
    {
    }
}
