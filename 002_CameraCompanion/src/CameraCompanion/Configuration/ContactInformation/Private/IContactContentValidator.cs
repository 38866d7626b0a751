namespace CameraCompanion.Configuration.ContactInformation.Private
{
    /// <summary>
    /// Returns true when the given text is accepted as contact content.
    /// </summary>
    internal interface IContactContentValidator
    {
        bool IsValidContent(string content);
    }
}
