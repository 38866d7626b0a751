namespace CameraCompanion.Configuration.ContactInformation.Private
{
    /// <summary>
    /// Returns true when the file at filePath is an image.
    /// </summary>
    internal interface IImageVerifierService
    {
        bool IsImageFile(string filePath);
    }
}
