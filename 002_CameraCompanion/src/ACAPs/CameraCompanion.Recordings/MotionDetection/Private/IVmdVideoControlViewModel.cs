/*
 * Extends the shared video control view model with a settable video height and width, and raises
 * property change notifications for binding.
 */
using System.ComponentModel;

using Telvonex.UI.Mvvm;

using CameraCompanion.Media.Video;

// ReSharper disable once CheckNamespace

namespace CameraCompanion.Recordings.MotionDetection.Private;

internal interface IVmdVideoControlViewModel : IVideoControlViewModel, INotifyPropertyChanged
{
    double VideoHeight { get; set; }
    double VideoWidth { get; set; }
}
