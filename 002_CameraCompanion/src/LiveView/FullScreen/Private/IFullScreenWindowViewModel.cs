using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// The full screen window: its content, its title and the mouse moves that show the hidden cursor.
    /// </summary>
    internal interface IFullScreenWindowViewModel : IDialogViewModelBase
    {
        ICommand MouseMoveCommand { get; }

        WindowState WindowState { get; set; }

        IViewModelBase CurrentContent { get; }

        string FullScreenText { get; }
    }
}
