/*
 * Dialog view model that pairs a config control with a video control. It also exposes the same
 * remove-point command, configuration and overlay view model that IVmdConfigControlViewModel
 * carries.
 */
using System.ComponentModel;
using System.Windows.Input;

using Telvonex.UI.Mvvm;

// ReSharper disable once CheckNamespace

namespace CameraCompanion.Recordings.MotionDetection.Private;

internal interface IVmdDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
{
    IVmdConfigControlViewModel VmdConfigControlViewModel { get; }
    IVmdVideoControlViewModel VmdVideoControlViewModel { get; }
    ICommand RemoveSelectedPointCommand { get; }
    IVmdConfiguration VmdConfiguration { get; }
    IViewModelBase OverlayControlViewModel { get; }
}
