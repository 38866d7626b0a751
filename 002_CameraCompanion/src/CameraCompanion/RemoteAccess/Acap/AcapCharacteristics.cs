/*
 * Describes what an ACAP environment offers for remote access. Subclasses supply the bundled
 * application version, the support flag and the file name. The base class stores an embedded
 * development version and derives from it whether V2 application listing is available.
 */
using System;
using Telvonex.Core.Contracts;

namespace CameraCompanion.RemoteAccess.Acap
{
    public abstract class AcapCharacteristics
    {
        private const double SupportedEmbeddedVersionToListApplicationsV2 = 1.2;
        public abstract Version BundledRemoteAccessApplicationVersion { get; }
        internal abstract bool SupportsRemoteAccessAcap { get; }

        internal abstract string GetRemoteAccessFileName();

        protected AcapCharacteristics(double embeddedDevelopmentVersion)
        {
            Parameter.Requires(embeddedDevelopmentVersion >= 0, "Embedded development version must not be negative");
            EmbeddedDevelopmentVersion = embeddedDevelopmentVersion;
        }

        protected AcapCharacteristics()
        {
            EmbeddedDevelopmentVersion = 0;
        }

        internal double EmbeddedDevelopmentVersion { get; private set; }

        internal virtual bool CanListV2Applications
        {
            // With the 1.2 threshold, a version of 1.1 gives false and 1.2 or higher gives true.
            // The parameterless constructor's 0 gives false unless a subclass overrides this
            // property.
            get { return EmbeddedDevelopmentVersion >= SupportedEmbeddedVersionToListApplicationsV2; }
        }
    }
}
