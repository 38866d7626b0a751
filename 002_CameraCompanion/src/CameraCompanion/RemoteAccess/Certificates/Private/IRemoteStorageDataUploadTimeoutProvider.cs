/*
 * Timeout for uploading data to remote storage.
 */
namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    using System;

    internal interface IRemoteStorageDataUploadTimeoutProvider
    {
        TimeSpan Timeout { get; }
    }
}
