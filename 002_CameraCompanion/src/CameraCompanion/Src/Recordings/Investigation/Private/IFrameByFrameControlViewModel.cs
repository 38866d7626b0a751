/*
 * Frame-by-frame viewer that extends the snapshot visualizer. It provides commands to step forward
 * and back through frames, save a snapshot, retry and close, plus upper and lower thumbnail
 * strips. It tracks the current Position up to LastFramePosition together with its FrameItem, and
 * exposes transcoding progress and error state. It also holds dewarp settings, tilt orientation
 * and digital PTZ state.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras.Snapshot.Result;

namespace CameraCompanion.Recordings.Investigation.Private
{
    internal interface IFrameByFrameControlViewModel : ISnapshotVisualizerViewModel
    {
        ICommand NextFrameCommand { get; }

        ICommand PreviousFrameCommand { get; }

        RelayCommandAsync SaveSnapshotCommand { get; }

        ICommand RetryCommand { get; }

        ICommand CloseCommand { get; }

        ObservableCollection<IFrameItemViewModel> UpperThumbnails { get; }

        ObservableCollection<IFrameItemViewModel> LowerThumbnails { get; }
         
        int Position { get; set; }

        int LastFramePosition { get; }

        IFrameItemViewModel FrameItem { get; set; }

        bool IsTranscodingFrames { get; set; }

        bool HasTranscodingError { get; set; }

        double ProgressValue { get; set; }

        bool IsDewarpEffectSupported { get; }

        DewarpData DewarpData { get; set; }

        bool IsUsingDigitalPtz { get; }

        TiltOrientation TiltOrientation { get; set; }

        bool DisableDewarpKeyboardCapturing { get; }
    }
}
