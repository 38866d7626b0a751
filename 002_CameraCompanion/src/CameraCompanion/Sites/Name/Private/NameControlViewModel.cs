/*
 * View model for renaming the current site inline. currentSiteName holds the last saved name, and
 * the SiteName setter marks the view as editing whenever the typed text differs from it while
 * editing is enabled. ChangeSiteNameAsync validates, trims and renames through the site service,
 * and disables editing while the rename runs. Afterwards it shows whatever name the service
 * actually holds.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Configuration.Sites.Name;

namespace CameraCompanion.Sites.Name.Private
{
    class NameControlViewModel : ViewModelBase, INameControlViewModel
    {
        private readonly ISiteService siteService;
        private readonly SiteNameValidationRule siteNameValidationRule;
        private readonly RelayCommandAsync changeNameCommand;
        private readonly ICommand cancelCommand;
        /// <summary>
        /// Last saved name; the setter compares against it to decide whether there are unsaved
        /// edits, and Cancel restores it.
        /// </summary>
        private string currentSiteName;

        public NameControlViewModel(ISiteService siteService)
        {
            this.siteService = siteService;

            IsEditing = false;
            IsEditingEnabled = true;
            changeNameCommand = new RelayCommandAsync(ChangeSiteNameAsync);
            cancelCommand = new RelayCommand(UndoChanges);

            siteNameValidationRule = new SiteNameValidationRule(this.siteService);
            RegisterValidators(() => SiteName, siteNameValidationRule);
        }

        public RelayCommandAsync ChangeNameCommand => changeNameCommand;

        public ICommand CancelCommand => cancelCommand;

        public string SiteName
        {
            get => Get<string>();
            set
            {
                Set(value);
                // Every assignment recomputes the editing state, so code that sets SiteName, such
                // as trimming, undoing or loading, also updates IsEditing and the visibility.
                IsEditing = (SiteName != currentSiteName) && IsEditingEnabled;
                IsEditingVisibility = IsEditing ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility IsEditingVisibility
        {
            get => Get<Visibility>();
            set => Set(value);
        }

        public bool IsEditing
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsEditingEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // currentSiteName is set before SiteName so that the setter sees no difference and
            // leaves IsEditing false on load.
            currentSiteName = siteService.CurrentSite.Name;
            SiteName = siteService.CurrentSite.Name;
            IsEditingVisibility = Visibility.Hidden;
        }

        private async Task ChangeSiteNameAsync()
        {
            // The rule checks the untrimmed text; it trims internally for the uniqueness test.
            if (!siteNameValidationRule.Validate(SiteName))
            {
                return;
            }

            // Example: "  Garage " becomes "Garage", and this assignment also runs the setter's
            // editing logic.
            SiteName = SiteName.Trim();

            Log.Info("ControlEvent - Changed site name to {0}", SiteName);
            IsEditing = false;
            // With editing disabled, the SiteName assignments below keep IsEditing false even if
            // the name changes.
            IsEditingEnabled = false;
            IsEditingVisibility = Visibility.Hidden;
            await siteService.RenameSiteAsync(SiteName);
            // If the service stored a different name than requested, the view shows the stored
            // name.
            if (siteService.CurrentSite.Name != SiteName)
            {
                SiteName = siteService.CurrentSite.Name;
            }

            currentSiteName = SiteName;
            IsEditingEnabled = true;
            IsEditingVisibility = Visibility.Hidden;
        }

        private void UndoChanges()
        {
            // Routing through the setter clears IsEditing and hides the edit controls once the
            // saved name is back.
            SiteName = currentSiteName;
        }
    }
}
