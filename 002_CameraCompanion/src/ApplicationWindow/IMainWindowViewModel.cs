/*
 * Contract for the single main window view model: current content, title and window placement.
 * MainWindowViewModel restores the placement at startup, and ApplicationService reads State,
 * Height, Width, Left and Top back at shutdown to save them.
 */
using System;
using Telvonex.Core.DependencyInjection;
using Telvonex.UI.Mvvm;
using CameraCompanion.ApplicationWindow.Menu;

namespace CameraCompanion.Components.ApplicationWindow
{
    [SingleInstance]
    public interface IMainWindowViewModel : IWindowViewModelBase
    {
        IMainWindowContent CurrentContent { get; set; }
        string Title { get; }
        System.Windows.WindowState State { get; set; }
        double Top { get; }
        double Left { get; }
        double Height { get; set; }
        double Width { get; set; }

        IMenuButtonControlViewModel MenuButtonControlViewModel { get; }
        Action ShowSignInPageAction { get; set; }
    }
}
