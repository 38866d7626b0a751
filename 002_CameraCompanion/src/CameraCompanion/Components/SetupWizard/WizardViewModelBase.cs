/*
 * Drives a page-by-page wizard whose Back, Next and Cancel commands move through a fixed list of
 * pages. A derived class must call AddPages while it is constructed, because every command check
 * and IsShowing property dereferences the page list and the current page. All pages share one
 * ConfigurationResult. A page adds its values to it when the user leaves it going forward, and
 * reads it back when it is entered. Skipped pages are passed over by recursion, and finishing on
 * the last page hands control to the derived class's CompleteWizard.
 */
namespace CameraCompanion.Components.SetupWizard
{
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using System.Linq;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    public abstract class WizardViewModelBase : ViewModelBase, IWizardViewModelBase
    {
        /// <summary>
        /// The owner's cancel callback; it runs from Cancel and from Back pressed on the first
        /// page.
        /// </summary>
        private readonly Action cancel;
        private readonly ICommandManagerService commandManagerService;
        
        protected WizardViewModelBase(Action cancel, ICommandManagerService commandManagerService)
        {
            cancel.RequiresNotNull("cancel");
            commandManagerService.RequiresNotNull("commandManagerService");

            this.cancel = cancel;
            this.commandManagerService = commandManagerService;

            BackCommand = new RelayCommand(NavigateToPreviousPage, CanNavigateToPreviousPage);
            
            NextCommand = new RelayCommand(NavigateToNextPage, CanNavigateToNextPage);

            CancelCommand = new RelayCommand(Cancel, CanExecuteCancel);

            ConfigurationResult = new ConfigurationResult();
        }
        
        public ICommand BackCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        
        /// <summary>
        /// Null until AddPages runs.
        /// </summary>
        public ReadOnlyCollection<IWizardPage> WizardPages { get; private set; }       
        
        public IWizardPage CurrentWizardPage 
        { 
            get
            {
                return Get<IWizardPage>();
            }

            // The handler is removed from the old page before Set, because after Set the getter
            // returns the new page. This way only the shown page's changes trigger a command
            // requery.
            protected set
            {
                if (CurrentWizardPage != null)
                {
                    CurrentWizardPage.PropertyChanged -= CurrentWizardPageChanged;
                }

                Set(value);

                if (CurrentWizardPage != null)
                {
                    CurrentWizardPage.PropertyChanged += CurrentWizardPageChanged;
                }
            }
        }

        public bool IsShowingLastPage
        {
            get
            {
                return IsLastPage(CurrentWizardPage);
            }
        }

        public bool IsShowingNextToLastPage
        {
            get
            {
                return IsNextToLastPage(CurrentWizardPage);
            }
        }

        public bool IsShowingFirstPage
        {
            get
            {
                return IsFirstPage(CurrentWizardPage);
            }
        }

        protected ConfigurationResult ConfigurationResult { get; private set; }

        /// <summary>
        /// The pages keep the order given. First() throws on an empty array, so at least one page
        /// is required.
        /// </summary>
        protected void AddPages(params IWizardPage[] wizardPages)
        {
            WizardPages = new ReadOnlyCollection<IWizardPage>(wizardPages);

            AssignPageIndixes();

            CurrentWizardPage = WizardPages.First();
            CurrentWizardPage.ApplyConfigurationResult(ConfigurationResult);
        }

        /// <summary>
        /// The owner callback runs first. The wizard then returns to the first page with an empty
        /// result, so it can be reopened from the start.
        /// </summary>
        protected virtual void Cancel()
        {          
            Log.Info("ControlEvent - Cancel pressed");
            cancel();

            CurrentWizardPage = WizardPages.First();
            ConfigurationResult = new ConfigurationResult();           
        }

        protected void NavigateToNextPage()
        {
            Log.Info("ControlEvent - Navigate to next page");

            // The page may veto leaving. The wizard then stays put and sends no property
            // notifications.
            if (!CurrentWizardPage.OnNavigatingToNext())
            {
                Log.Info("ControlEvent - Navigate to next page was canceled");
                return;
            }          

            // The page appends its values before the last-page check, so the final page's input is
            // in the result before CompleteWizard runs.
            CurrentWizardPage.AppendConfigurationResult(ConfigurationResult);

            if (IsShowingLastPage)
            {                
                CompleteWizard();
            }
            else
            {
                var currentIndex = WizardPages.IndexOf(CurrentWizardPage);

                // Indexing is safe because the last page was handled above. IndexOf relies on the
                // current page being in the list.
                CurrentWizardPage = WizardPages[++currentIndex];                
                Log.Info("ControlEvent - Navigated to page {0}", CurrentWizardPage);

                CurrentWizardPage.ApplyConfigurationResult(ConfigurationResult);
                // Any page reached by going forward gets Back enabled.
                CurrentWizardPage.CanNavigateToPrevious = true;

                // A skipped page is still applied, then left by recursion. That call asks it
                // OnNavigatingToNext and appends its values. With pages A, B (skipped) and C, Next
                // on A ends on C, and notifications are sent twice.
                if (CurrentWizardPage.IsSkipped)
                {
                    NavigateToNextPage();
                }
            }

            NotifyAllPropertiesChanged();  
        }

        protected abstract void CompleteWizard();

        /// <summary>
        /// Numbering starts at 1, so three pages get 1, 2 and 3.
        /// </summary>
        private void AssignPageIndixes()
        {
            int index = 1;
            foreach (IWizardPage wizardPage in WizardPages)
            {
                wizardPage.PageIndex = index++;
            }
        }

        private void NavigateToPreviousPage()
        {
            Log.Info("ControlEvent - navigate to previous page");
            
            // Back on the first page cancels the wizard through the owner callback instead of
            // moving.
            if (IsFirstPage(CurrentWizardPage))
            {
                Log.Info("ControlEvent - first page - cancel wizard");
                cancel();
            }
            else
            {
                if (!CurrentWizardPage.OnNavigatingToPrevious())
                {
                    Log.Info("ControlEvent - Navigate to previous page was canceled");
                    return;
                }

                var currentIndex = WizardPages.IndexOf(CurrentWizardPage);

                // Going back does not call AppendConfigurationResult, so the left page's edits
                // reach the result only when it is later left going forward.
                CurrentWizardPage = WizardPages[--currentIndex];               
                Log.Info("ControlEvent - Navigated to page {0}", CurrentWizardPage);

                if (IsFirstPage(CurrentWizardPage))
                {
                    CurrentWizardPage.CanNavigateToPrevious = false;
                }

                // The recursive call moves back one more page. If the skipped page is the first,
                // that call runs the cancel callback. The early return avoids a second
                // notification.
                if (CurrentWizardPage.IsSkipped)
                {
                    NavigateToPreviousPage();
                    return;
                }

                // Runs after the skip check, so a skipped page is not applied while going back.
                CurrentWizardPage.ApplyConfigurationResult(ConfigurationResult);
            }
           
            NotifyAllPropertiesChanged();
        }

        private bool CanNavigateToPreviousPage()
        {
            return CurrentWizardPage.CanNavigateToPrevious;
        }

        private bool CanNavigateToNextPage()
        {
            // Next needs both the page's validation and its own CanNavigateToNext flag.
            return CurrentWizardPage.Validate() && CurrentWizardPage.CanNavigateToNext;
        }

        private void CurrentWizardPageChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two flags force command re-evaluation. Other page property changes are
            // ignored here.
            if (e.PropertyName == "CanNavigateToNext" || e.PropertyName == "CanNavigateToPrevious")
            {
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        private bool CanExecuteCancel()
        {
            // Cancel is disabled once the final page is shown.
            return !IsShowingLastPage;
        }

        private bool IsFirstPage(IWizardPage wizardPage)
        {
            return WizardPages.First() == wizardPage;
        }

        private bool IsLastPage(IWizardPage wizardPage)
        {
            return WizardPages.Last() == wizardPage;
        }

        private bool IsNextToLastPage(IWizardPage wizardPage)
        {
            // The Count guard means a single-page wizard has no next-to-last page. With five
            // pages, the page at index 3 is the match.
            return WizardPages.Count > 1 && WizardPages.ElementAt(WizardPages.Count - 2) == wizardPage;
        }
    }
}
