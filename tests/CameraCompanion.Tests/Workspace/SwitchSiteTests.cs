/*
 * Drives the switch-site fly-out view model from the program's container. OpenFlyOutAsync returns
 * a task that finishes when IsFlyOutOpen is set back to false. The task yields the selected site,
 * or null when no site is selected. The current site is never listed, and the others are listed
 * sorted by name. Search text filters that list, and the next and previous commands move the
 * selection through it.
 */
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Sites;
using CameraCompanion.Sites.SwitchToSite;
using Xunit;

namespace CameraCompanion.Tests.Workspace
{
    /// <summary>
    /// The switch-site fly-out: the menu opens it, the workspace shows it, and the site selected when it closes is the
    /// one the program switches to.
    /// </summary>
    public class SwitchSiteTests
    {
        [Fact]
        public async Task SiteSelectedInTheFlyOutIsTheSiteToSwitchTo()
        {
            using (var program = new TestProgram())
            {
                var sites = program.Resolve<ISiteService>();
                // Office is the current site, so it never shows up among the switchable sites.
                sites.AddNewCurrentSite("Office");
                var warehouse = sites.AddNewSite("Warehouse");
                sites.AddNewSite("Depot");
                var menusFlyOut = program.Resolve<ISwitchSiteFlyOutControlViewModel>();
                // The second resolution sees the fly-out that the first one opened, so both share
                // one state, as the menu and the workspace do.
                var workspacesFlyOut = program.Resolve<ISwitchSiteFlyOutControlViewModel>();

                // The task is not awaited yet; it stays pending until the fly-out is closed.
                var switching = menusFlyOut.OpenFlyOutAsync();
                Assert.True(workspacesFlyOut.IsFlyOutOpen);
                // Warehouse was added before Depot but is listed after it, because the sites are
                // sorted by name.
                Assert.Equal(new[] { "Depot", "Warehouse" }, workspacesFlyOut.SwitchableSites.Select(site => site.Name));
                workspacesFlyOut.CurrentSite = workspacesFlyOut.SwitchableSites.Last();
                // Closing the fly-out finishes the task with the site selected at that moment.
                workspacesFlyOut.IsFlyOutOpen = false;

                Assert.Equal(warehouse.Id, (await switching).Id);
            }
        }

        [Fact]
        public async Task SearchTextFiltersTheSitesAndClosingWithNoSiteSelectedSwitchesToNone()
        {
            using (var program = new TestProgram())
            {
                var sites = program.Resolve<ISiteService>();
                sites.AddNewCurrentSite("Office");
                sites.AddNewSite("North warehouse");
                sites.AddNewSite("South warehouse");
                sites.AddNewSite("Depot");
                var flyOut = program.Resolve<ISwitchSiteFlyOutControlViewModel>();
                var switching = flyOut.OpenFlyOutAsync();
                // The first site listed is Depot, which the search then filters out.
                flyOut.CurrentSite = flyOut.SwitchableSites.First();

                // The match ignores case; Depot drops out of the list, and its selection is
                // cleared with it.
                flyOut.SearchText = "WAREHOUSE";

                Assert.Equal(new[] { "North warehouse", "South warehouse" }, flyOut.SwitchableSites.Select(site => site.Name));
                Assert.Null(flyOut.CurrentSite);
                flyOut.IsFlyOutOpen = false;
                // Closing with nothing selected finishes the task with null.
                Assert.Null(await switching);
            }
        }

        [Fact]
        public void NextAndPreviousSiteMoveTheSelectionAndStopAtTheEnds()
        {
            using (var program = new TestProgram())
            {
                var sites = program.Resolve<ISiteService>();
                sites.AddNewCurrentSite("Office");
                sites.AddNewSite("A");
                sites.AddNewSite("B");
                var flyOut = program.Resolve<ISwitchSiteFlyOutControlViewModel>();
                // The task is not awaited because only the selection is checked; nothing is
                // selected at first, so the first next selects A.
                flyOut.OpenFlyOutAsync();

                flyOut.SelectNextSite();
                Assert.Equal("A", flyOut.CurrentSite.Name);
                // Next at B, the last site, leaves B selected.
                flyOut.SelectNextSite();
                flyOut.SelectNextSite();
                Assert.Equal("B", flyOut.CurrentSite.Name);
                // Previous at A, the first site, leaves A selected.
                flyOut.SelectPreviousSite();
                flyOut.SelectPreviousSite();
                Assert.Equal("A", flyOut.CurrentSite.Name);
            }
        }
    }
}
