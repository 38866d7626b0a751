/*
 * A site record holding an id, a version, a local version, a name and its internet cameras; only
 * LocalVersion can change after construction. It can be built directly or from its XML form, in
 * which case each serialized camera is turned into an InternetCamera.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System.Collections.Generic;
    using System.Linq;
    using Telvonex.Core.Contracts;

    public class InternetSite
    {
        public InternetSite(string id, int version, int localVersion, string name, IEnumerable<InternetCamera> cameras)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id);
            Parameter.Requires(version >= 0);
            Parameter.Requires(localVersion >= 0);
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNull(cameras);

            Id = id;
            Version = version;
            LocalVersion = localVersion;
            Name = name;
            Cameras = cameras;
        }

        public InternetSite(InternetSiteSerializable internetSiteSerializable)
            : this(
                internetSiteSerializable.Id,
                internetSiteSerializable.Version,
                internetSiteSerializable.LocalVersion,
                internetSiteSerializable.Name,
                internetSiteSerializable.Cameras.List.Select(camera => new InternetCamera(camera)))
        { }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public int Version { get; private set; }

        /// <summary>
        /// This is the only property with a public setter, so the local version can be updated
        /// after the site is built.
        /// </summary>
        public int LocalVersion { get; set; }

        public IEnumerable<InternetCamera> Cameras { get; private set; }

        public override string ToString()
        {
            // Enumerates Cameras twice, once for the count and once for the serial numbers.
            return Name +
                ", Id: " + Id +
                ", version: " + Version +
                ", localversion: " + LocalVersion +
                ", Cameracount: " + Cameras.Count() +
                ", Cameras: " + string.Join(",", Cameras.Select(c => c.SerialNumber));
        }
    }
}
