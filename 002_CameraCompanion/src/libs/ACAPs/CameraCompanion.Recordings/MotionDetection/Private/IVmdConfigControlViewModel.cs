/*
 * Base shared by the Vmd1, Vmd2 and Vmd3 config control view models. It holds an overlay view
 * model, the VmdConfiguration being edited, and a command that removes the selected point.
 */
using System.ComponentModel;
using System.Windows.Input;

using Telvonex.UI.Mvvm;

// ReSharper disable once CheckNamespace

namespace CameraCompanion.Recordings.MotionDetection.Private;

internal interface IVmdConfigControlViewModel : IViewModelBase, INotifyPropertyChanged
{
    IViewModelBase OverlayControlViewModel { get; }
    IVmdConfiguration VmdConfiguration { get; }
    ICommand RemoveSelectedPointCommand { get; }
}
