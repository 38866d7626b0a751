using Telvonex.UI.Mvvm;
using Telvonex.Dewarp;

namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// Interface for the frame by frame dialog view model
    /// </summary>
    /// <seealso cref="IDialogViewModelBase" />
    public interface IFrameByFrameDialogViewModel : IDialogViewModelBase
    {
        /// <summary>
        /// Gets the frame by frame control view model.
        /// </summary>
        IFrameByFrameControlViewModel FrameByFrameControlViewModel { get; }

        /// <summary>
        /// Sets the initial dewarp data.
        /// </summary>
        /// <param name="dewarpData">The dewarp data.</param>
        void SetInitialDewarpData(DewarpData dewarpData);
    }
}
