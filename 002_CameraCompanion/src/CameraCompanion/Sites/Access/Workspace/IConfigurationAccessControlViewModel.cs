namespace CameraCompanion.Sites.Access.Workspace
{
    using System.ComponentModel;
    using System.Windows;

    using Telvonex.UI.Mvvm;

    internal interface IConfigurationAccessControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        bool IsConfigurationProtected { get; set; }
        bool IsSitePasswordProtected { get; }
        Visibility ControlVisibility { get; }
        Visibility PasswordInformationVisibility { get; }
    }
}
