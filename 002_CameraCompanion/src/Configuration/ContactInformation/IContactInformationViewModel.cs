namespace CameraCompanion.Configuration.ContactInformation
{
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// The contact information dialog: the company name, its logo and the contact details.
    /// </summary>
    interface IContactInformationViewModel : IExtendedDialogViewModelBase
    {
        string CompanyName { get; }

        string PictureFilePath { get; }

        IContactInformationDetailsViewModel ContactInformationDetailsViewModel { get; }
    }
}
