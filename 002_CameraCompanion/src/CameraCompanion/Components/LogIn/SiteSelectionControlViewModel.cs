using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Sites;
using CameraCompanion.Sites.LogIn;
using CameraCompanion.Sites.LogIn.Private;

namespace CameraCompanion.Components.LogIn
{
	internal class SiteSelectionControlViewModel : ViewModelBase, ISiteSelectionControlViewModel
	{
		private readonly Action showSignInPageAction;
		private readonly ISiteService siteService;
		private readonly IDeleteSiteService deleteSiteService;
		private readonly IDispatcherService dispatcherService;
		readonly ObservableCollection<SiteViewModel> sites;

		/// <summary>
		/// Instantiates the ViewModel
		/// </summary>
		/// <param name="showSignInPageAction"></param>
		/// <param name="siteService"></param>
		/// <param name="deleteSiteService"></param>
		/// <param name="dispatcherService"></param>
		public SiteSelectionControlViewModel(Action showSignInPageAction, ISiteService siteService, IDeleteSiteService deleteSiteService,
			IDispatcherService dispatcherService)
		{
			Parameter.RequiresNotNull(showSignInPageAction);

			this.showSignInPageAction = showSignInPageAction;
			this.siteService = siteService;
			this.deleteSiteService = deleteSiteService;
			this.dispatcherService = dispatcherService;
			this.sites = new ObservableCollection<SiteViewModel>();
		}

		// ViewModel Properties -----------------

		/// <summary>
		/// The sites
		/// </summary>
		public ObservableCollection<SiteViewModel> Sites
		{
			get
			{
				return this.sites;
			}
		}

		/// <summary>
		/// Gets the currentSelected site
		/// </summary>
		public SiteViewModel CurrentSite
		{
			get { return this.Get<SiteViewModel>("CurrentSite"); }
			set
			{
				this.Set(value, "CurrentSite");
				// A null selection is stored here but not pushed to the site service.
				if (value != null && value.Site != null)
				{
					this.siteService.CurrentSite = value.Site;
				}
			}
		}

		/// <summary>
		/// Controls the visibility of the single site grid
		/// </summary>
		public Visibility SingleSiteVisibility
		{
			get
			{
				// With zero sites, both this and the combobox are collapsed.
				return Sites.Count == 1 ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Controls the visibility of the site selection combobox
		/// </summary>
		public Visibility SiteComboBoxVisibility
		{
			get
			{
				return Sites.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		// ViewModelBase overrides -----------------

		/// <summary>
		/// Called when the ViewModel is loaded
		/// </summary>
		/// <returns></returns>
		public override async Task OnLoadedAsync()
		{
			await RefreshSitesFromServiceAsync();
			// Subscribing only after the first refresh means a list change raised during that
			// refresh does not trigger a second one.
			this.siteService.SiteListChanged += this.OnSiteListChanged;
		}

		/// <summary>
		/// Called when the ViewModel is unloaded
		/// </summary>
		public override void OnUnloaded()
		{
			// Pairs with the subscription in OnLoadedAsync so an unloaded view is not refreshed.
			this.siteService.SiteListChanged -= this.OnSiteListChanged;
		}

		/// <summary>
		/// Used to refresh the sites in the dropdown
		/// </summary>
		/// <returns></returns>
		public async Task RefreshSitesFromServiceAsync()
		{
			// Sites is rebuilt on the UI thread because it is an ObservableCollection exposed to
			// the view.
			await dispatcherService.DispatchOnUIThreadAsync(() =>
												 {
													 this.Sites.Clear();
													 foreach (Site site in this.siteService.Sites.OrderBy(s => s.Name))
													 {
														 this.Sites.Add(new SiteViewModel(site, this.DeleteSiteAsync));
													 }

													 Site siteToSelect = this.siteService.CurrentSite;
													 if (siteToSelect != null)
													 {
														 Guid currentSiteId = siteToSelect.Id;
														 // If the stored current site is no longer in the
														 // list, this yields null and the service's current
														 // site is left unchanged.
														 this.CurrentSite = this.Sites.FirstOrDefault(s => currentSiteId == s.Id);
													 }
													 else
													 {
														 this.CurrentSite = this.Sites.FirstOrDefault();
													 }
													 // SingleSiteVisibility and SiteComboBoxVisibility
													 // are computed from Sites.Count and raise no change
													 // notification of their own, so this refresh must
													 // announce every property.
													 this.NotifyAllPropertiesChanged();
												 });
		}

		/// <summary>
		/// Deletes a site from the site list
		/// </summary>
		/// <param name="id">The Id of the site to delete</param>
		/// <returns>A task that completes when the deletion is handled</returns>
		private async Task DeleteSiteAsync(Guid id)
		{
			bool isLastSiteRemoved = await this.deleteSiteService.DeleteSiteAsync(id, this);
			if (isLastSiteRemoved)
			{
				// The list is refreshed before the sign-in page is shown.
				await RefreshSitesFromServiceAsync();
				this.showSignInPageAction();
			}
		}

		/// <summary>
		///     On site changed in the site service.
		///     We refresh the sites in the view (if it is currently loaded) when the config is changed.
		/// </summary>
		private void OnSiteListChanged(object sender, EventArgs eventArgs)
		{
			// The event handler returns void and cannot await, so the refresh task is handed to
			// FailOnFaulted.
			this.RefreshSitesFromServiceAsync().FailOnFaulted();
		}
	}
}
