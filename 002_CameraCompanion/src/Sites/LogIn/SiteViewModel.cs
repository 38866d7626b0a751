using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Sites.LogIn
{
    /// <summary>
    /// A site in the site selection: its name, and the command that deletes it.
    /// </summary>
    public class SiteViewModel : ViewModelBase
    {
        public SiteViewModel(Site site, Func<Guid, Task> deleteSiteAsync)
        {
            Site = site;
            DeleteSiteCommand = new RelayCommandAsync(() => deleteSiteAsync(site.Id));
        }

        public Site Site { get; private set; }

        public Guid Id
        {
            get { return Site.Id; }
        }

        public string Name
        {
            get { return Site.Name; }
        }

        public ICommand DeleteSiteCommand { get; private set; }
    }
}
