/*
 * Binds configuration protection: a settable protected flag and a read-only flag for whether the
 * site is password protected. It also gives the visibility of the control and of the password
 * information.
 */
namespace CameraCompanion.Sites.Access.Workspace
{
    using System.ComponentModel;
    using System.Windows;

    using Telvonex.UI.Mvvm;

    public interface IConfigurationAccessControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        bool IsConfigurationProtected { get; set; }
        bool IsSitePasswordProtected { get; }
        Visibility ControlVisibility { get; }
        Visibility PasswordInformationVisibility { get; }
    }
}
