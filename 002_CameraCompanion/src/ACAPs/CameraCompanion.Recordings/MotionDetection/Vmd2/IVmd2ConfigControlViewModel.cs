/*
 * Vmd2 variant of the config control view model; it adds only a settable flag for showing the
 * exclude area.
 */
using System.ComponentModel;

using Telvonex.UI.Mvvm;

// ReSharper disable once CheckNamespace

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2;

internal interface IVmd2ConfigControlViewModel : IVmdConfigControlViewModel, INotifyPropertyChanged
{
    bool IsExcludeAreaVisible { get; set; }
}
