namespace CameraCompanion.Configuration.ContactInformation
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// The contact details shown as text, their web addresses and e-mail addresses as links.
    /// </summary>
    interface IContactInformationDetailsViewModel : IViewModelBase
    {
        ICommand LinkCommand { get; }

        TextBlock ContactInformationDetailsTextBlock { get; }
    }
}
