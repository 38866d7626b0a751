using Common.Commands;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// Opens the storage dialog of a camera's card and carries out the storage chosen.
    /// </summary>
    internal interface IOpenStorageDialogCommand : IAsyncCommand
    {
    }
}
