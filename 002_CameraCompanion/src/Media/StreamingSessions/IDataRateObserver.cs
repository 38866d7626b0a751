using System;

namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// Takes the data rates measured for each video.
    /// </summary>
    public interface IDataRateObserver : IObserver<VideoDataRate>
    {
    }
}
