namespace CameraCompanion.LogIn
{
    /// <summary>
    /// What the log-in page shows: ready for a password, a log in in progress, or the error of the last attempt.
    /// </summary>
    public enum LogInStatus
    {
        Ready,
        InProgress,
        ShowErrorMessage
    }
}
