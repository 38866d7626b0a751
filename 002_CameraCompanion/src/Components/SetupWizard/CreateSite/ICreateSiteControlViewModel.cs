/*
 * Wizard page contract holding an editable site name and an optional site password with its
 * confirmation.
 */
namespace CameraCompanion.Components.SetupWizard.CreateSite
{
    public interface ICreateSiteControlViewModel : IWizardPage
    {
        string SiteName { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }

        bool UseSitePassword { get; set; }
    }
}
