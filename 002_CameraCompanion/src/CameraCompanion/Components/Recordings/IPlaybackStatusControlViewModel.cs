using Telvonex.UI.Mvvm;
using Services.Components.Playback;
using Services.Components.StreamingSessions;
using CameraCompanion.Components.Media;
using CameraCompanion.Components.Status;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the PlaybackStatusControlViewModel class.
    /// </summary>
    public interface IPlaybackStatusControlViewModel : IViewModelBase
    {
        /// <summary>
        /// Starts listening on the specified connection point.
        /// </summary>
        /// <param name="connectionPoint">The connection point.</param>
        void StartListening(PlaybackConnectionPoint connectionPoint);

        /// <summary>
        /// Stops listening.
        /// </summary>
        void StopListening();
        
        /// <summary>
        /// Resets the progress status.
        /// </summary>
        void StopProgress();
        
        /// <summary>
        /// Stops listening, hides the control and clears the status.
        /// </summary>
        void ClearStatus();

        /// <summary>
        /// Gets a value indicating whether this instance is waiting.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is waiting; otherwise, <c>false</c>.
        /// </value>
        bool IsWaiting { get; }
        
        /// <summary>
        /// Gets the current status.
        /// </summary>
        CameraStatusBase Status { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has streaming session error.
        /// </summary>
        bool HasStreamingSessionError { get; }

        /// <summary>
        /// Reports the searching.
        /// </summary>
        void ReportSearching();

        /// <summary>
        /// Reports the no recording.
        /// </summary>
        void ReportNoRecording();
        
        /// <summary>
        /// Reports the search result.
        /// </summary>
        void ReportSearchResult(SchedulerResult schedulerResult);

        /// <summary>
        /// Reports the video.
        /// </summary>
        void ReportVideoControlStatus(ActualState videoControlState);

        /// <summary>
        /// Resets the stream status.
        /// </summary>
        void ReportNoStream();

        /// <summary>
        /// Reports the speed ratio.
        /// </summary>
        /// <param name="speedRatio">The speed ratio.</param>
        void ReportSpeedRatio(double speedRatio);
    }
}
