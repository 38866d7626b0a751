namespace CameraCompanion.LogIn
{
    /// <summary>
    /// The outcome of logging in to one device of the site.
    /// </summary>
    public enum LogInResultForDevice
    {
        Ok,
        InvalidCredentials,
        NoContact,
        Canceled,
        AlreadyLoggedIn
    }
}
