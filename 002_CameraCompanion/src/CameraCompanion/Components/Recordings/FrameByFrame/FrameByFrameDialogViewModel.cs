/*
 * View model for the frame-by-frame dialog. It builds the embedded frame control's view model from
 * an injected factory and hands that factory a callback that closes this dialog with a positive
 * result. Callers can seed the control with dewarp settings through SetInitialDewarpData, which
 * writes them straight to the control's view model. The control view model is created once in the
 * constructor and kept for the dialog's lifetime.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;
using CameraCompanion.Recordings.Investigation.Private;
using CameraCompanion.Components.ApplicationWindow;
using CameraCompanion.Components.ConsistentDialogs;
using Common.Help;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    public class FrameByFrameDialogViewModel : ConsistentDialogViewModelBase, IFrameByFrameDialogViewModel, CameraCompanion.Recordings.Investigation.IFrameByFrameDialogViewModel
    {
        public FrameByFrameDialogViewModel(IHelpService helpService, IFrameByFrameDialogSettings dialogSettings, IScreenParameters screenParameters,
                                           Func<Action, IFrameByFrameControlViewModel> frameByFrameViewModelProvider)
            : base(dialogSettings, screenParameters, helpService, HelpId.TakeSnapshotDialog)
        {
            Parameter.RequiresNotNull(dialogSettings);
            Parameter.RequiresNotNull(screenParameters);
            Parameter.RequiresNotNull(frameByFrameViewModelProvider);
            // The child gets CloseDialog as its close action, so it can end the dialog without
            // holding a reference to it.
            FrameByFrameControlViewModel = frameByFrameViewModelProvider(CloseDialog);
        }

        public IFrameByFrameControlViewModel FrameByFrameControlViewModel { get; private set; }

        public void SetInitialDewarpData(DewarpData dewarpData)
        {
            FrameByFrameControlViewModel.DewarpData = dewarpData;
        }

        private void CloseDialog()
        {
            // Executing the result command with true closes the dialog as accepted.
            DialogResultCommand.Execute(true);
        }
    }
}
