namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Telvonex.Vapix.Disks;

    internal interface IDiskInstallation
    {
        /// <summary>
        /// Prepares the disks the cameras of one device record to (formats and mounts the SD cards, adds and binds the
        /// network share) and returns the disks ready for recording.
        /// </summary>
        Task<IEnumerable<Disk>> InstallDisksAsync(IEnumerable<InstallCamera> camerasSameSerial);
    }
}
