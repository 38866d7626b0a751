/*
 * View model for one camera's video control. It pairs a requested playback state with the actual
 * state, and exposes the connection URI, volume, H.264 quality mode, audio flag, streaming switch
 * and control reuse flag. It takes camera updates through UpdateCameras and raises property change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.UI.Mvvm;
using LantaRia;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;

namespace CameraCompanion.Media.Video
{
    internal interface IVideoControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        Camera Camera { get; }

        bool IsStreamingEnabled { get; set; }

        RequestedState RequestedState { get; set; }
        ActualState ActualState { get; set; }

        Uri ConnectionUrl { get; }

        ICameraStatusControlViewModel CameraStatusControlViewModel { get; }
        int Volume { get; set; }
        H264QualityMode QualityMode { get; set; }
        bool HasAudio { get; set; }
        bool ReuseControl { get; set; }

        void UpdateCameras(IList<Camera> camerasToUpdate);
    }
}
