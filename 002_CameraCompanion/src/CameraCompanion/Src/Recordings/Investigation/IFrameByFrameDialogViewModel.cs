/*
 * Dialog view model for frame-by-frame viewing that accepts initial dewarp data.
 */
using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Recordings.Investigation
{
    internal interface IFrameByFrameDialogViewModel : IDialogViewModelBase
    {
        void SetInitialDewarpData(DewarpData dewarpData);
    }
}
