using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Media.Status
{
    /// <summary>
    /// The status overlay of a recording's playback: searching, no recording, playing, paused, the speed and the streaming
    /// session's errors.
    /// </summary>
    internal interface IPlaybackStatusControlViewModel : Telvonex.UI.Mvvm.IViewModelBase
    {
        CameraStatusBase Status { get; }

        bool IsWaiting { get; }

        bool IsShowingVideo { get; }

        bool HasStreamingSessionError { get; }

        void StartListening(PlaybackConnectionPoint connectionPoint);

        void StopListening();

        void StopProgress();

        void ClearStatus();

        void ReportSearching();

        void ReportNoRecording();

        void ReportSearchResult(SchedulerResult schedulerResult);

        void ReportVideoControlStatus(ActualState videoControlState);

        void ReportNoStream();

        void ReportSpeedRatio(double speedRatio);
    }
}
