/*
 * Checks renaming sites through ISiteService and ISiteListSettingService inside a TestProgram, and
 * the SiteNameValidationRule resolved from it. RuleForCurrentSite sets up the same two sites for
 * most tests, with Office as current and Warehouse beside it, before it resolves the rule, so
 * names are judged against that list. Restart shows that a rename is kept for the next start of
 * the program.
 */
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Name.Private;
using CameraCompanion.Tests.Workspace;
using Xunit;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Tests.Sites
{
    /// <summary>
    /// The current site renamed, and the rule a new name must pass before the site is renamed.
    /// </summary>
    public class SiteNameTests
    {
        [Fact]
        public async Task RenamedSiteHasItsNewNameWhenTheProgramStartsAgain()
        {
            using (var program = new TestProgram())
            {
                // The rule is checked before the rename, in the same order a caller would use.
                Assert.True(RuleForCurrentSite(program).Validate("Head office"));

                await program.Resolve<ISiteService>().RenameSiteAsync("Head office");

                using (var restarted = program.Restart())
                {
                    var sites = restarted.Resolve<ISiteService>();
                    Assert.Equal("Head office", sites.CurrentSite.Name);
                    // Ordering by name keeps the check independent of the order in which the list
                    // is stored.
                    Assert.Equal(new[] { "Head office", "Warehouse" }, sites.Sites.Select(site => site.Name).OrderBy(name => name));
                }
            }
        }

        [Fact]
        public void SiteIsRenamedWhileNoSiteIsCurrent()
        {
            using (var program = new TestProgram())
            {
                // AddNewSite, unlike AddNewCurrentSite, leaves CurrentSite null. This test
                // therefore renames a site that is not current and checks that SiteNameChanged is
                // still raised.
                var site = program.Resolve<ISiteService>().AddNewSite("Office");
                var siteList = program.Resolve<ISiteListSettingService>();
                var renamed = false;
                siteList.SiteNameChanged += (sender, e) => renamed = true;

                siteList.RenameSite(site.Id, "Head office");

                Assert.True(renamed);
                Assert.Null(siteList.CurrentSite);
                Assert.Equal("Head office", siteList.Sites.Single().Name);
            }
        }

        /// <summary>
        /// Each row pairs a refused name with the resource key of the expected message, and the
        /// resolved text is compared with ErrorMessage. " Warehouse " with spaces is refused as not
        /// unique, so names are compared after trimming.
        /// </summary>
        [Theory]
        [InlineData("", nameof(Resources.CreateSite_EmptySiteName))]
        [InlineData("   ", nameof(Resources.CreateSite_EmptySiteName))]
        [InlineData("North;South", nameof(Resources.CreateSite_SemicolonInSiteName))]
        [InlineData(" Warehouse ", nameof(Resources.CreateSite_UniqueSiteName))]
        public void NameIsRefusedWithItsReason(string name, string reason)
        {
            using (var program = new TestProgram())
            {
                var rule = RuleForCurrentSite(program);

                Assert.False(rule.Validate(name));
                Assert.Equal(Resources.ResourceManager.GetString(reason), rule.ErrorMessage);
            }
        }

        [Theory]
        [InlineData("Office")]
        [InlineData("Head office")]
        public void CurrentNameOrANameNoOtherSiteHasIsAccepted(string name)
        {
            using (var program = new TestProgram())
            {
                Assert.True(RuleForCurrentSite(program).Validate(name));
            }
        }

        private static SiteNameValidationRule RuleForCurrentSite(TestProgram program)
        {
            var sites = program.Resolve<ISiteService>();
            sites.AddNewCurrentSite("Office");
            sites.AddNewSite("Warehouse");
            return program.Resolve<SiteNameValidationRule>();
        }
    }
}
