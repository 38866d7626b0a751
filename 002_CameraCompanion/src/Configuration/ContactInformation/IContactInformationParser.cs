namespace CameraCompanion.Configuration.ContactInformation
{
    /// <summary>
    /// Turns contact details into the XAML of a text block, their links bound to the link command.
    /// </summary>
    interface IContactInformationParser
    {
        string ParseDetails(string contactInformationDetails);
    }
}
