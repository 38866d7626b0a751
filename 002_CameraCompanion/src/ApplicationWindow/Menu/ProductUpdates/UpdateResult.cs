namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// The outcome of a check for updates.
    /// </summary>
    public enum UpdateResult
    {
        UpToDate,
        NewVersionExists,
        NoContact,
        Error,
        Canceled
    }
}
