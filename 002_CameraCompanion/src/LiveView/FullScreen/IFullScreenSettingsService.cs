using System.Collections.Generic;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen
{
    /// <summary>
    /// The split layouts of the full screen: the cameras of each split size and the size shown last.
    /// </summary>
    internal interface IFullScreenSettingsService
    {
        int DefaultSplitRows { get; }

        int DefaultSplitColumns { get; }

        IEnumerable<Camera> GetCameras(int rows, int columns);

        void SaveSplitConfiguration(IEnumerable<Camera> cameras, int rows, int columns);
    }
}
