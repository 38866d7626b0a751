/*
 * Bundles a camera, its VAPIX counterpart, the high and low stream profiles, the supported
 * resolutions and two multistreaming flags into one object that is handed over as a unit. The
 * constructor rejects null for each reference argument, while the two flags are plain booleans and
 * need no check. Every property has a private setter that only the constructor uses, so the values
 * cannot change once the object is built.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Telvonex.Vapix;

using System.Collections.Generic;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings {
  public class VideoSettingsDialogParameters {
    public VideoSettingsDialogParameters(Camera camera, VapixCamera vapixCamera, StreamProfile highStreamProfile, StreamProfile lowStreamProfile, IEnumerable<Resolution> supportedResolutions, bool isMultistreamingSupported, bool isMultistreamingEnabled) {
      Parameter.RequiresNotNull(camera, nameof(camera));
      Parameter.RequiresNotNull(vapixCamera, nameof(vapixCamera));
      Parameter.RequiresNotNull(lowStreamProfile, nameof(lowStreamProfile));
      Parameter.RequiresNotNull(highStreamProfile, nameof(highStreamProfile));
      Parameter.RequiresNotNull(supportedResolutions, nameof(supportedResolutions));
      Camera = camera;
      VapixCamera = vapixCamera;
      LowStreamProfile = lowStreamProfile;
      HighStreamProfile = highStreamProfile;
      SupportedResolutions = supportedResolutions;
      IsMultistreamingSupported = isMultistreamingSupported;
      IsMultistreamingEnabled = isMultistreamingEnabled;
    }

    public Camera Camera { get; private set; }
    public VapixCamera VapixCamera { get; private set; }
    public StreamProfile LowStreamProfile { get; private set; }
    public StreamProfile HighStreamProfile { get; private set; }
    /// <summary>
    /// Holds the caller's sequence as given, so a lazily built sequence is enumerated again on each
    /// read.
    /// </summary>
    public IEnumerable<Resolution> SupportedResolutions { get; private set; }
    public bool IsMultistreamingSupported { get; private set; }
    public bool IsMultistreamingEnabled { get; private set; }
  }
}
