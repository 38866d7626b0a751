/*
 * Vmd3 variant of the config control view model; it adds only a settable flag for showing the
 * exclude area.
 */
using System.ComponentModel;

using Telvonex.UI.Mvvm;

// ReSharper disable once CheckNamespace

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

internal interface IVmd3ConfigControlViewModel : IVmdConfigControlViewModel, INotifyPropertyChanged
{
    bool IsExcludeAreaVisible { get; set; }
}
