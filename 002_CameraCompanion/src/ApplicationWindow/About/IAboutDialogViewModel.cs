using Telvonex.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.About
{
    /// <summary>
    /// The about dialog: the product's version, copyright, licence agreement and product pages.
    /// </summary>
    public interface IAboutDialogViewModel : IDialogViewModelBase
    {
        RelayCommandAsync OpenProductPageCommand { get; }

        RelayCommandAsync OpenTelvonexPageCommand { get; }

        RelayCommandAsync OpenLicenseAgreementCommand { get; }

        string VersionNumber { get; }

        string CopyrightText { get; }
    }
}
