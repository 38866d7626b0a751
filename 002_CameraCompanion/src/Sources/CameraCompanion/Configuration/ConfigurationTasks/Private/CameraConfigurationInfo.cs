/*
 * Holds one camera's model, firmware, supported resolutions and capability flags, all set once in
 * the constructor and then only read.
 */
using System.Collections.Generic;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    internal class CameraConfigurationInfo
    {
        /// <summary>
        /// Each argument is assigned to one property without any checks, so a null model, firmware
        /// or resolutions value is stored as given.
        /// </summary>
        public CameraConfigurationInfo(string model, string firmware, IEnumerable<Resolution> resolutions, bool isMultiplePortDevice, bool isMultipleViewDevice, bool isPirSupported, bool isApplicationSupported, bool isVmd3Supported, bool isRotationSupported)
        {
            ModelName = model;
            FirmwareVersion = firmware;
            Resolutions = resolutions;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
            HasPirSupport = isPirSupported;
            HasApplicationSupport = isApplicationSupported;
            HasVmd3Support = isVmd3Supported;
            IsRotationSupported = isRotationSupported;
        }

        /// <summary>
        /// Setters are private and only the constructor assigns them, so values stay as
        /// constructed.
        /// </summary>
        public string ModelName { get; private set; }
        public string FirmwareVersion { get; private set; }
        /// <summary>
        /// The sequence is kept as passed, not copied, so later changes to the caller's collection
        /// show through here.
        /// </summary>
        public IEnumerable<Resolution> Resolutions { get; private set; }
        public bool IsMultiplePortDevice { get; private set; }
        public bool IsMultipleViewDevice { get; private set; }
        public bool HasPirSupport { get; private set; }
        public bool HasApplicationSupport { get; private set; }
        public bool HasVmd3Support { get; private set; }
        public bool IsRotationSupported { get; private set; }
    }
}
