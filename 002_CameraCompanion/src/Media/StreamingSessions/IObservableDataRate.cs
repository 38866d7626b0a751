using System;

namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// The data rates measured for each video, to be observed.
    /// </summary>
    public interface IObservableDataRate : IObservable<VideoDataRate>
    {
    }
}
