/*
 * A site's name, id and optional internet identity. Only InternetVersion can change after
 * construction, and IsInternetSite is true exactly when InternetId is neither null nor empty.
 */
using System;

namespace CameraCompanion.Sites
{
    public class Site
    {
        public Site(string name, Guid id, string internetId, int? internetVersion)
        {
            Name = name;
            Id = id;
            InternetId = internetId;
            InternetVersion = internetVersion;
        }

        public string Name { get; private set; }

        public Guid Id { get; private set; }

        public string InternetId { get; private set; }

        public int? InternetVersion { get; set; }

        public bool IsInternetSite => !string.IsNullOrEmpty(InternetId);
    }
}
