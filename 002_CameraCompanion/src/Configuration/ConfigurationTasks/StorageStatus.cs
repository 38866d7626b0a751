namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Where a camera records and whether that storage works.
    /// </summary>
    public enum StorageStatus
    {
        Unknown,
        NotConfigured,
        NoStorage,
        SDCard,
        SDCardError,
        SDCardDatabaseWriteError,
        SDCardCameraDatabaseError,
        NetworkShare,
        NetworkShareError,
        NetworkShareDatabaseWriteError,
        NetworkShareCameraDatabaseError
    }
}
