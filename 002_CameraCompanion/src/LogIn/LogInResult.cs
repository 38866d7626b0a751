namespace CameraCompanion.LogIn
{
    /// <summary>
    /// The outcome of logging in to the current site.
    /// </summary>
    public enum LogInResult
    {
        Ok,
        InvalidCredentials,
        NoContact,
        Canceled,
        SiteRemoved,
        SiteSyncFailed
    }
}
