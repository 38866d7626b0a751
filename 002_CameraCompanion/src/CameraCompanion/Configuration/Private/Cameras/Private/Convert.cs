/*
 * Builds a RemovableCamera from a camera configuration view model and splits a backslash-separated
 * share path into host and share parts; both path helpers first strip every leading backslash.
 */
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    static class Convert
    {
        public static RemovableCamera To(ICameraConfigurationViewModel cameraConfigurationViewModel)
        {
            var storageSettingsViewModel = cameraConfigurationViewModel.StorageSettingsViewModel;
            // The network-storage flag comes from IsSelectedNasAutoConfigurable, not from whether
            // a share path is present.
            var hasNetworkStorage = storageSettingsViewModel.IsSelectedNasAutoConfigurable;
            var removableCamera = new RemovableCamera(cameraConfigurationViewModel.Camera, storageSettingsViewModel.NetworkSharePath, cameraConfigurationViewModel.HasActiveRecordings(), hasNetworkStorage);
            return removableCamera;
        }

        public static string ToHost(string networkSharePath)
        {
            var networkSharePathWithoutStartingSlash = networkSharePath;
            while (networkSharePathWithoutStartingSlash.Length > 0 && networkSharePathWithoutStartingSlash[0] == '\\')
                networkSharePathWithoutStartingSlash = networkSharePathWithoutStartingSlash.Remove(0, 1);

            var firstSlashAfterKnownPart = networkSharePathWithoutStartingSlash.IndexOf('\\');
            // For \\server\share the index is 6, giving server; with no backslash IndexOf returns
            // -1 and the whole stripped text is kept.
            if (firstSlashAfterKnownPart > 0)
                networkSharePathWithoutStartingSlash = networkSharePathWithoutStartingSlash.Substring(0, firstSlashAfterKnownPart);
            return networkSharePathWithoutStartingSlash;
        }

        public static string ToShareName(string networkSharePath)
        {
            var networkSharePathWithoutStartingSlash = networkSharePath;
            while (networkSharePathWithoutStartingSlash.Length > 0 && networkSharePathWithoutStartingSlash[0] == '\\')
                networkSharePathWithoutStartingSlash = networkSharePathWithoutStartingSlash.Remove(0, 1);

            var firstSlashAfterKnownPart = networkSharePathWithoutStartingSlash.IndexOf('\\');
            // Removes through the first backslash, so \\server\share\sub gives share\sub; with
            // none, -1 passes the test and Remove(0, 0) keeps server as is, while a trailing
            // backslash fails the test and server\ is returned unchanged.
            if (firstSlashAfterKnownPart < networkSharePathWithoutStartingSlash.Length - 1)
                networkSharePathWithoutStartingSlash = networkSharePathWithoutStartingSlash.Remove(0, firstSlashAfterKnownPart + 1);
            return networkSharePathWithoutStartingSlash;
        }
    }
}
