/*
 * Adds the Vmd1-only choices to the shared VMD config control. These are a dictionary of
 * sensitivity levels with their display strings, the selected key-value pair from it, and a flag
 * for showing the exclude area.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Telvonex.UI.Mvvm;

// ReSharper disable once CheckNamespace

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1;

internal interface IVmd1ConfigControlViewModel : IVmdConfigControlViewModel, INotifyPropertyChanged
{
    Dictionary<MotionDetectionSensitivity, string> VideoMotionSensitivities { get; }
    KeyValuePair<MotionDetectionSensitivity, string> SelectedVideoMotionSensitivity { get; set; }
    bool IsExcludeAreaVisible { get; set; }
}
