using Common.Help;
using Common.Help.Private;
using Xunit;

namespace CameraCompanion.Tests.Menu
{
    /// <summary>
    /// Help for the current page: the menu asks the help service for the page's help id, which names the page's help file.
    /// </summary>
    public class HelpTests
    {
        /// <summary>
        /// Both the help id and the file name are looked up, so remapping a page's id fails here as
        /// surely as renaming its file.
        /// </summary>
        [Fact]
        public void NewerPagesShowTheHelpFileOfTheirWorkspace()
        {
            Assert.Equal("live_view_workspace.html", HelpIdFileNames.HelpListFiles[HelpId.Overview]);
            Assert.Equal("recordings_workspace.html", HelpIdFileNames.HelpListFiles[HelpId.Recordings]);
            Assert.Equal("site_configuration.html", HelpIdFileNames.HelpListFiles[HelpId.SitesConfiguration]);
        }
    }
}
