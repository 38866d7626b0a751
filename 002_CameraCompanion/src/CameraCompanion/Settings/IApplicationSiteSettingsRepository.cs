/*
 * Extends the grouped settings repository with reads and writes for sites. It returns the stored
 * cameras of one site by Guid and every stored internet site. It also writes a whole set of
 * serializable internet site data in one call.
 */
namespace CameraCompanion.Settings
{
    using System;
    using System.Collections.Generic;

    using Telvonex.Core.DependencyInjection;

    using Cameras;

    using global::Common.Settings;

    using Sites.InternetSites;

    /// <summary>
    /// Marked [SingleInstance] for the dependency injection container.
    /// </summary>
    [SingleInstance]
    public interface IApplicationSiteSettingsRepository : IGroupedSettingsRepository
    {
        IEnumerable<StoredCamera> GetCamerasForSite(Guid id);
        IEnumerable<StoredInternetSite> GetAllInternetSites();
        void WriteInternetSites(IEnumerable<InternetSiteSerializableData> internetSites);
    }
}
