/*
 * Create-site wizard page: the site name, a site password toggle, and the password and
 * confirmation fields, all settable from the view.
 */
namespace CameraCompanion.Sites.CreateSite
{
    using System.ComponentModel;

    using Telvonex.UI.Mvvm;

    using Common.Help;

    using SetupWizard;

    internal interface ICreateSiteControlViewModel : IWizardPage, IViewModelBase, INotifyPropertyChanged, IHelpSource
    {
        string SiteName { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }
        bool UseSitePassword { get; set; }
    }
}
