/*
 * Lets the user edit the current site's name. SiteName holds the text being typed, currentSiteName
 * holds the last committed name, and every SiteName change recomputes IsEditing and the visibility
 * of the edit buttons. OnLoaded must run before editing so that the committed name is seeded from
 * the site service. The change command validates, trims and renames through the service, keeping
 * editing disabled while the rename is awaited; the cancel command restores the committed name.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Services.Components.Sites;

namespace CameraCompanion.Components.Configuration.Sites.Name
{
    public class NameControlViewModel : ViewModelBase, INameControlViewModel
    {
        private readonly ISiteService siteService;
        private readonly SiteNameValidationRule siteNameValidationRule;
        private readonly RelayCommandAsync changeNameCommand;
        private readonly ICommand cancelCommand;
        private string currentSiteName;

        public NameControlViewModel(ISiteService siteService)
        {
            this.siteService = siteService;

            IsEditing = false;
            IsEditingEnabled = true;
            changeNameCommand = new RelayCommandAsync(ChangeSiteNameAsync);
            cancelCommand = new RelayCommand(UndoChanges);

            siteNameValidationRule = new SiteNameValidationRule(this.siteService);
            // Attaches the rule to SiteName so that its blank, semicolon and uniqueness checks
            // apply to the bound text.
            RegisterValidators(() => SiteName, siteNameValidationRule);
        }

        public RelayCommandAsync ChangeNameCommand
        {
            get { return changeNameCommand; }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public string SiteName
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);

                // If the committed name is "Lab", typing "Lab2" sets IsEditing and shows the
                // buttons, and typing back "Lab" hides them. IsEditing stays false while
                // IsEditingEnabled is false.
                IsEditing = SiteName != currentSiteName && IsEditingEnabled;
                IsEditingVisibility = IsEditing ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility IsEditingVisibility
        {
            get { return Get<Visibility>(); }
            set
            {
                Set(value);
            }
        }

        public bool IsEditing
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public bool IsEditingEnabled
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            currentSiteName = siteService.CurrentSite.Name;

            SiteName = siteService.CurrentSite.Name;
            IsEditingVisibility = Visibility.Collapsed;
        }

        private async Task ChangeSiteNameAsync()
        {
            // On failure nothing changes here; the reason is left in the rule's ErrorMessage.
            if (siteNameValidationRule.Validate(SiteName))
            {
                // Uniqueness was checked on the trimmed text, so the trimmed form is what gets
                // stored.
                SiteName = SiteName.Trim();

                Log.Info(LogEvent.ControlEvent, @"Changed site name to {0}", SiteName);

                IsEditing = false;
                // Cleared before the await so that the SiteName assignments during and after the
                // rename cannot mark the control as editing.
                IsEditingEnabled = false;
                IsEditingVisibility = Visibility.Collapsed;

                await siteService.RenameSiteAsync(SiteName);

                // Takes the name the service actually holds when it differs from the requested
                // one.
                if (siteService.CurrentSite.Name != SiteName)
                {
                    SiteName = siteService.CurrentSite.Name;
                }

                // Committed before editing is re-enabled, so later comparisons in the setter use
                // the new name.
                currentSiteName = SiteName;
                IsEditingEnabled = true;
                IsEditingVisibility = Visibility.Collapsed;
            }
        }

        private void UndoChanges()
        {
            SiteName = currentSiteName;
        }
    }
}
