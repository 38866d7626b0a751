namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage
{
    /// <summary>
    /// How a conversation with a NAS's web interface ended.
    /// </summary>
    public enum NasCommunicationResult
    {
        Success,
        InvalidCredentialsError,
        CommunicationError,
        NotEnoughRoomError,
        UnsupportedNasError
    }
}
