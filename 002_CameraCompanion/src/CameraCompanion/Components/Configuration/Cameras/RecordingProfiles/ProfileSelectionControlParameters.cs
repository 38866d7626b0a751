/*
 * Immutable bundle of the inputs a profile selection control needs: the camera, its candidate
 * resolutions and stream profiles, the current profile and two device-kind flags. The constructor
 * checks every argument with Parameter guards before it assigns any property.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Services.Components.Cameras;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    public class ProfileSelectionControlParameters
    {
        public ProfileSelectionControlParameters(Camera camera,
                                                 IEnumerable<Resolution> resolutions,
                                                 StreamProfile selectedStreamProfile,
                                                 IEnumerable<StreamProfile> availableProfiles,
                                                 bool isMultipleViewDevice,
                                                 bool isMultiplePortDevice)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(resolutions);
            Parameter.RequiresNotNull(selectedStreamProfile);
            Parameter.RequiresNotNull(availableProfiles);
            // Both sequences must contain at least one item. Any() enumerates the start of each
            // sequence, and the sequences are stored as given rather than copied, so a lazy query
            // is evaluated again by each later reader.
            Parameter.Requires(resolutions.Any());
            Parameter.Requires(availableProfiles.Any());

            Camera = camera;
            SelectedStreamProfile = selectedStreamProfile;
            AvailableProfiles = availableProfiles;
            Resolutions = resolutions;
            IsMultipleViewDevice = isMultipleViewDevice;
            IsMultiplePortDevice = isMultiplePortDevice;
        }

        public Camera Camera { get; private set; }
        public bool IsMultipleViewDevice { get; private set; }
        public bool IsMultiplePortDevice { get; private set; }
        public StreamProfile SelectedStreamProfile { get; private set; }
        public IEnumerable<StreamProfile> AvailableProfiles { get; private set; }
        public IEnumerable<Resolution> Resolutions { get; private set; }
    }
}
