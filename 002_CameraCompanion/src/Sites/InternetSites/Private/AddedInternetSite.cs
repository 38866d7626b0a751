/*
 * Value holder pairing an internet site id with its version; the constructor rejects a blank id
 * and any version below 1.
 */
using Telvonex.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class AddedInternetSite
    {
        public AddedInternetSite(string internetId, int internetVersion)
        {
            Parameter.RequiresNotNullOrWhiteSpace(internetId);
            Parameter.Requires(internetVersion >= 1);
            InternetId = internetId;
            InternetVersion = internetVersion;
        }

        public string InternetId { get; private set; }
        public int InternetVersion { get; private set; }
    }
}
