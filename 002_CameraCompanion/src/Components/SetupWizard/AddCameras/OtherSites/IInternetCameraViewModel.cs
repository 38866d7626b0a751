/*
 * View model contract for one camera found on an internet site. It exposes the camera's site,
 * serial, video source and external address, and can be filtered, checked and compared for
 * equality.
 */
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Components.SetupWizard.AddCameras.OtherSites
{
    public interface IInternetCameraViewModel : Telvonex.UI.Mvvm.IFilterable, System.IEquatable<IInternetCameraViewModel>
    {
        /// <summary>
        /// This is the only settable member, so checking the row is the one change the view can
        /// make.
        /// </summary>
        bool IsChecked { get; set; }
        InternetSite Site { get; }
        string SiteName { get; }
        string Serial { get; }
        int VideoSourceIndex { get; }
        string ExternalAddress { get; }
        int ExternalPort { get; }

        string HostName { get; }
        string Name { get; }

        InternetCamera Camera { get; }
    }
}
