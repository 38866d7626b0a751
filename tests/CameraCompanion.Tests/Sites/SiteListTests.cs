/*
 * Checks that the site list and the current site kept by ISiteService are stored in a temporary
 * folder for each test and read back by a second container built from the same module. Each test
 * builds its containers through BuildContainer, which registers TestPath so both data-path
 * interfaces point at that folder. Dispose removes the folder afterwards. The tests cover
 * persistence, which site becomes current after a removal, refusing a current site that is not in
 * the list, and suggested names.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using CameraCompanion.Sites;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Sites
{
    /// <summary>
    /// The list of sites and the current site, built as the program builds them, with the settings in a folder of the test.
    /// </summary>
    public sealed class SiteListTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps runs from sharing settings. The "N" format gives
        /// 32 hex digits without hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-sites-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit calls Dispose after each test. The folder may not exist if nothing was written, so
        /// it is checked before it is deleted.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SitesAndTheCurrentSiteAreFoundByANewContainer()
        {
            // The first container is disposed before the second is built. The second can then see
            // only what reached the folder, not objects held in memory.
            using (var container = BuildContainer())
            {
                var sites = container.Resolve<ISiteService>();
                Assert.Empty(sites.Sites);
                Assert.Null(sites.CurrentSite);

                sites.AddNewSite("Shop");
                sites.AddNewCurrentSite("Warehouse");
            }

            using (var container = BuildContainer())
            {
                var sites = container.Resolve<ISiteService>();
                // Sites come back in the order they were added, and that includes the one added as
                // current.
                Assert.Equal(new[] { "Shop", "Warehouse" }, sites.Sites.Select(site => site.Name));
                Assert.Equal("Warehouse", sites.CurrentSite.Name);
            }
        }

        [Fact]
        public void RemovingTheCurrentSiteMakesTheFirstRemainingSiteCurrent()
        {
            using (var container = BuildContainer())
            {
                var sites = container.Resolve<ISiteService>();
                var shop = sites.AddNewSite("Shop");
                var warehouse = sites.AddNewCurrentSite("Warehouse");

                // RemoveSite returns true when it removes a site and false for an id it no longer
                // has, which the second call checks. Removing the current site leaves the
                // remaining site, Shop, as current.
                Assert.True(sites.RemoveSite(warehouse.Id));

                Assert.False(sites.RemoveSite(warehouse.Id));
                Assert.Equal(shop.Id, sites.CurrentSite.Id);
                Assert.Equal(new[] { shop.Id }, sites.Sites.Select(site => site.Id));
            }
        }

        [Fact]
        public void OnlyASiteOfTheListCanBeTheCurrentSite()
        {
            using (var container = BuildContainer())
            {
                // The Site has a fresh GUID that no listed site has, so assigning it as current
                // must throw.
                Assert.Throws<InvalidOperationException>(() => container.Resolve<ISiteService>().CurrentSite = new Site("Elsewhere", Guid.NewGuid(), null, null));
            }
        }

        [Fact]
        public void SuggestedSiteNameIsNumberedPastTheNamesTaken()
        {
            using (var container = BuildContainer())
            {
                var sites = container.Resolve<ISiteService>();
                sites.AddNewSite("Shop");
                sites.AddNewSite("shop (2)");

                // "Shop" and "shop (2)" are both taken, so the suggestion for "Shop" moves on to
                // "(3)". This means the numbered name is matched without regard to case. A name
                // nobody has is returned unchanged.
                Assert.Equal("Shop (3)", sites.SuggestNewSiteName("Shop"));
                Assert.Equal("Garage", sites.SuggestNewSiteName("Garage"));
                // Without an argument, a default name that is not blank is still suggested.
                Assert.False(string.IsNullOrWhiteSpace(sites.SuggestNewSiteName()));
            }
        }

        private IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            // The one instance is registered under both interfaces, so machine-wide and per-user
            // settings go into the same test folder. It is registered after the module, so Autofac
            // uses it in place of the module's registrations of those interfaces.
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            return builder.Build();
        }

        /// <summary>
        /// Supplies the folder as a ProductSetting value under the two path interfaces.
        /// </summary>
        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
