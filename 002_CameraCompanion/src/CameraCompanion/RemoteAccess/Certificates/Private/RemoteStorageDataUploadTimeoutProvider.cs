/*
 * Supplies a fixed 20-second limit, which the storage save applies to its whole retry loop.
 */
using System;

namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    internal class RemoteStorageDataUploadTimeoutProvider : IRemoteStorageDataUploadTimeoutProvider
    {
        private const int TimeOut = 20;
        public TimeSpan Timeout => TimeSpan.FromSeconds(TimeOut);
    }
}
