using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;

namespace CameraCompanion.Media.Status
{
    /// <summary>
    /// The status overlay of a live video: connecting, playing, no contact, invalid credentials and the other states the
    /// video control and the streaming session report.
    /// </summary>
    internal interface ICameraStatusControlViewModel : Telvonex.UI.Mvvm.IViewModelBase
    {
        CameraStatusBase Status { get; }

        bool IsWaiting { get; }

        bool IsShowingVideo { get; }

        void StartListening(LiveConnectionPoint connectionPoint);

        void StopListening();

        void ReportConnecting();

        void ReportCameraRemoved();

        void ReportNoContact();

        void ReportInvalidCredentials();

        void ReportVideoControlStatus(ActualState videoControlState);

        void ReportNoStreamingAllowed();
    }
}
