/*
 * Collects the first-run site name and an optional password, and writes them into the
 * ConfigurationResult when the wizard gathers its result. Validators registered in the constructor
 * check the name against existing sites and the two password fields. OnValidate adds its own check
 * that no site already uses the trimmed name. Applying a result changes nothing on this page.
 */
using Telvonex.UI.Mvvm.Validation;
using Common.Help;
using CameraCompanion.Components.Configuration.Sites.UserAccess;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.CreateSite.Private;
using CameraCompanion.Sites.Import;
using CameraCompanion.Sites.Name.Private;

namespace CameraCompanion.Components.SetupWizard.CreateSite
{
    /// <summary>
    /// The first page of the first-run wizard: the new site's name and, when the site is protected, its password.
    /// A site without a password of its own keeps the cameras' default password.
    /// </summary>
    internal class CreateSiteControlViewModel : WizardPageViewModelBase, ICreateSiteControlViewModel
    {
        private readonly IImportSiteService importSiteService;

        public CreateSiteControlViewModel(ISiteService siteService, IImportSiteService importSiteService)
        {
            this.importSiteService = importSiteService;
            // Starts with a site password switched on, so the password rules apply from the first
            // view.
            UseSitePassword = true;

            RegisterValidators(() => SiteName, new SiteNameValidationRule(siteService));
            // Both password rules are tied to UseSitePassword as well as to their own field, which
            // is why its setter re-announces Password and ConfirmPassword.
            RegisterValidators(() => Password, () => UseSitePassword, new PasswordValidationRule(true, null));
            RegisterValidators(() => ConfirmPassword, () => UseSitePassword, new ConfirmPasswordValidationRule(() => Password));
        }

        public string SiteName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Password
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                // ConfirmPassword is re-announced because its rule compares against Password, so a
                // changed password must re-check the confirmation.
                OnPropertiesChanged(() => ConfirmPassword);
            }
        }

        public string ConfirmPassword
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool UseSitePassword
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                OnPropertiesChanged(() => Password);
                OnPropertiesChanged(() => ConfirmPassword);
            }
        }

        public override HelpId HelpId
        {
            get { return HelpId.CreateSitePage; }
        }

        /// <summary>A new site's name differs from every site's, the current site's too (the rename rule accepts that one).</summary>
        protected override bool OnValidate()
        {
            // The name is trimmed before the lookup, so " Home " collides with an existing "Home",
            // and a null name is passed on as null. Because of &&, base validation runs only when
            // the name is free.
            return !importSiteService.IsSiteNameUsedByAnySite(SiteName?.Trim()) && base.OnValidate();
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            // Trimmed as in OnValidate, so the stored name is the one that was checked; SiteName
            // must be non-null here.
            configurationResult.SiteName = SiteName.Trim();
            configurationResult.IsDefaultPasswordUsed = !UseSitePassword;
            // Without a site password, the default password is stored and IsDefaultPasswordUsed is
            // set, so later steps can tell the two cases apart.
            configurationResult.Password = UseSitePassword ? Password : DefaultCredentials.DefaultTelvonexPassword;
        }
    }
}
