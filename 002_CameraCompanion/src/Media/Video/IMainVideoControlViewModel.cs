using System.Windows;

namespace CameraCompanion.Media.Video
{
    /// <summary>
    /// The large video of the live view and of the full screen cells: stretched or not, its resolution, and snapshots of it.
    /// </summary>
    internal interface IMainVideoControlViewModel : IVideoControlViewModel
    {
        bool IsStretchingVideo { get; set; }

        Size Resolution { get; set; }

        void TakeSnapshot(string path);
    }
}
