namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Converts a date format between the program's notation and the camera's.
    /// </summary>
    public interface IDateFormatConverter
    {
        string ToCameraFormat(string dateFormat);

        string FromCameraFormat(string dateFormat);
    }
}
