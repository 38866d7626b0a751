using CameraCompanion.LiveView.FullScreen.Private;

namespace CameraCompanion.LiveView.FullScreen.Split
{
    /// <summary>
    /// The full screen window of the live view: a split of 1x1 to 5x5 cameras, or a sequence.
    /// </summary>
    internal interface ISplitViewWindowViewModel : IFullScreenWindowViewModel
    {
        bool IsLoaded { get; }
    }
}
