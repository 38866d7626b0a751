namespace CameraCompanion.Configuration.ContactInformation
{
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// The dialog that adds or edits the contact information (company name, details and logo) kept in the setting.
    /// </summary>
    interface IAddEditContactInformationViewModel : IExtendedDialogViewModelBase
    {
    }
}
