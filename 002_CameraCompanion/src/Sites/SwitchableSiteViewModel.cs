namespace CameraCompanion.Sites
{
    /// <summary>
    /// A site that the switch-site fly-out lists and the user can switch to.
    /// </summary>
    internal class SwitchableSiteViewModel
    {
        public SwitchableSiteViewModel(Site site)
        {
            Site = site;
        }

        public Site Site { get; private set; }

        public string Name
        {
            get { return Site.Name; }
        }
    }
}
