using System.Windows.Input;

namespace CameraCompanion.Components.LiveView.Ptz
{
    /// <summary>
    /// The commands that move a camera's PTZ head from its video: a step in a direction (a PtzDirection), a zoom by steps
    /// (an int, negative: out) and pointing at a point of the video (a Point relative to its width and height, 0..1).
    /// </summary>
    public interface IMechanicalPtzCommands
    {
        bool HasPtzSupport { get; set; }

        bool HasZoomSupport { get; set; }

        int VideoSourceIndex { get; set; }

        ICommand CenterOnPointCommand { get; }

        ICommand ZoomCommand { get; }

        ICommand PanTiltCommand { get; }
    }
}
