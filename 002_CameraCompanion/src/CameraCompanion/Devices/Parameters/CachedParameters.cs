/*
 * Holds what was learnt of one camera. Everything is set through the constructor and can only be
 * read afterwards, since every setter is private. Most arguments are stored as they come, a few
 * under another name, such as multiple views and light support. The source count, however, is
 * reduced to a flag. PTZ and zoom support are not stored at all: they are read from the PTZ
 * capabilities object each time they are asked for.
 */
using System.Collections.Generic;
using Telvonex.Dewarp;
using Telvonex.Vapix.Ptz;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Devices.Parameters
{
    /// <summary>
    /// What the parameters cache learnt of a camera.
    /// </summary>
    public class CachedParameters
    {
        private const int OneVideoSource = 1;

        /// <summary>
        /// Stored whole rather than unpacked, so that HasPtzSupport and HasZoomSupport both answer
        /// from it.
        /// </summary>
        private readonly PtzCapabilities ptzCapabilities;

        public CachedParameters(IEnumerable<Resolution> resolutions, int sourceCount, PtzCapabilities ptzCapabilities, bool hasPirSupport,
            bool hasApplicationSupport, bool hasVmd3Support, AspectRatio nativeAspectRatio, bool hasMultipleViews, TiltOrientation tiltOrientation,
            bool isLightSupported, AspectRatio viewAspectRatio, bool isMultiConfigurationSupported)
        {
            Resolutions = resolutions;
            // Only the comparison is kept. A source count of 2 makes this true, while 1 or 0 makes
            // it false, and the count itself is not kept.
            IsMultiplePortDevice = sourceCount > OneVideoSource;
            this.ptzCapabilities = ptzCapabilities;
            HasPirSupport = hasPirSupport;
            HasApplicationSupport = hasApplicationSupport;
            HasVmd3Support = hasVmd3Support;
            NativeAspectRatio = nativeAspectRatio;
            IsMultipleViewDevice = hasMultipleViews;
            TiltOrientation = tiltOrientation;
            HasLightSupport = isLightSupported;
            ViewAspectRatio = viewAspectRatio;
            IsMultiConfigurationSupported = isMultiConfigurationSupported;
        }

        public IEnumerable<Resolution> Resolutions { get; private set; }

        public bool IsMultiplePortDevice { get; private set; }

        public bool IsMultipleViewDevice { get; private set; }

        public bool HasPtzSupport
        {
            get { return ptzCapabilities.HasPtzSupport; }
        }

        public bool HasZoomSupport
        {
            get { return ptzCapabilities.HasZoomSupport; }
        }

        public bool HasPirSupport { get; private set; }

        public bool HasApplicationSupport { get; private set; }

        public bool HasVmd3Support { get; private set; }

        public AspectRatio NativeAspectRatio { get; private set; }

        public AspectRatio ViewAspectRatio { get; private set; }

        public TiltOrientation TiltOrientation { get; private set; }

        public bool HasLightSupport { get; private set; }

        public bool IsMultiConfigurationSupported { get; private set; }
    }
}
