/*
 * Describes the view model for one camera in the remote access configuration. It joins the MVVM
 * base with change notification so that bound views refresh. Status and the enabled and
 * configurable flags can be set one at a time, or all three together through UpdateStatus.
 * CheckStatusAsync is the asynchronous, cancellable way to query the camera's state.
 */
namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.UI.Mvvm;

    internal interface IRemoteAccessCameraViewModel : IViewModelBase, INotifyPropertyChanged
    {
        Acap.AcapStatus Status { get; set; }
        string StatusMessage { get; }
        string Name { get; }
        bool IsEnabled { get; set; }
        bool IsConfigurable { get; set; }
        bool IsRemote { get; }
        Visibility ProgressVisibility { get; }
        ICommand ShowRemoteAccessHelpCommand { get; }
        string SerialNumber { get; }

        Task CheckStatusAsync(CancellationToken ct);

        void UpdateStatus(bool ticked, bool configurable, Acap.AcapStatus status);
    }
}
