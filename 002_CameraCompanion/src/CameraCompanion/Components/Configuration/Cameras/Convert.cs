/*
 * Builds a RemovableCamera from a camera configuration view model, and splits share paths of the
 * form \\host\share into host and share name, each after stripping every leading backslash.
 */
namespace CameraCompanion.Components.Configuration.Cameras
{
    internal static class Convert
    {
        public static RemovableCamera To(ICameraConfigurationViewModel cameraConfigurationViewModel)
        {
            var isStoringToAutoConfigurableNas = cameraConfigurationViewModel.StorageSettingsViewModel.IsSelectedNasAutoConfigurable;
            return new RemovableCamera(cameraConfigurationViewModel.Camera,
                                       cameraConfigurationViewModel.StorageSettingsViewModel.NetworkSharePath,
                                       cameraConfigurationViewModel.HasActiveRecordings(),
                                       isStoringToAutoConfigurableNas);
        }

        /// <summary>
        /// Example: \\nas\video\cam1 gives nas. With no further backslash, the stripped path is
        /// returned whole, and an all-backslash input gives an empty string.
        /// </summary>
        public static string ToHost(this string networkSharePath)
        {
            var path = networkSharePath;
            while (path.Length > 0 && path[0] == '\\')
            {
                path = path.Remove(0, 1);
            }

            var separatorIndex = path.IndexOf('\\');
            if (separatorIndex > 0)
            {
                path = path.Substring(0, separatorIndex);
            }

            return path;
        }

        public static string ToShareName(this string networkSharePath)
        {
            var path = networkSharePath;
            while (path.Length > 0 && path[0] == '\\')
            {
                path = path.Remove(0, 1);
            }

            var separatorIndex = path.IndexOf('\\');
            // Everything through the first backslash is removed, so nas\video\cam1 gives
            // video\cam1. With no backslash, IndexOf is -1 and Remove(0, 0) leaves the path
            // unchanged, and a lone trailing backslash is kept.
            if (separatorIndex < path.Length - 1)
            {
                path = path.Remove(0, separatorIndex + 1);
            }

            return path;
        }
    }
}
