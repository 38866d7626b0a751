/*
 * Drives a remote-access settings page. It chooses whether the sign-in page, the camera list or a
 * warning is shown, based on four things: whether token credentials exist, whether the site is
 * password protected, whether the current site is an internet site, and whether a site upload is
 * running. On load and after sign-in, it uploads the current site if it is not an internet site,
 * rebuilds the camera rows, then raises change notifications for every property. Each row gets a
 * callback that pushes status to all rows sharing its serial number and then requeries command
 * availability.
 */
namespace CameraCompanion.Components.Configuration.InternetAccess
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Components.Configuration;
    using CameraCompanion.Sites.Access.User.Private;
    using global::Common.Help;
    using CameraCompanion.SignIn;
    using CameraCompanion.Properties;
    using CameraCompanion.Cameras;
    using CameraCompanion.Sites.InternetSites;
    using CameraCompanion.SignIn.OAuth;
    using CameraCompanion.Sites.Access.Password;
    using CameraCompanion.RemoteAccess.Acap;
    using CameraCompanion.Sites;
    using CameraCompanion.RemoteAccess.Configuration.Private;
    using System.Threading.Tasks;

    internal class InternetAccessControlViewModel : ViewModelBase, IInternetAccessControlViewModel
    {
        #region Fields
        private readonly ICameraService cameraService;
        private readonly IChangePasswordService changePasswordService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly ISignInService signInService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IRemoteAccessWarningService remoteAccessWarningService;
        private readonly IUserAccountManager userAccountManager;
        private readonly ISiteService siteService;
        private readonly Func<RemoteAccessCameraParameters, IRemoteAccessCameraViewModel> remoteAccessCameraProvider;
        /// <summary>
        /// Together with isFillingCameras this guards FillRemoteCameras against re-entry: a call
        /// that arrives while a fill is running returns at once without rebuilding.
        /// </summary>
        private readonly object syncRoot = new object();
        private bool isFillingCameras;
        #endregion

        #region Constructors
        public InternetAccessControlViewModel
        (
            ICameraService cameraService,
            IUserAccountManager userAccountManager,
            ISiteService siteService,
            IChangePasswordService changePasswordService,
            ITokenCredentialsService tokenCredentialsService,
            IInternetSiteSyncService internetSiteSyncService,
            ISignInService signInService,
            ICommandManagerService commandManagerService,
            IRemoteAccessWarningService remoteAccessWarningService,
            Func<RemoteAccessCameraParameters, IRemoteAccessCameraViewModel> remoteAccessCameraProvider
        )
        {
            this.cameraService = cameraService;
            this.userAccountManager = userAccountManager;
            this.changePasswordService = changePasswordService;
            this.siteService = siteService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.signInService = signInService;
            this.commandManagerService = commandManagerService;
            this.remoteAccessWarningService = remoteAccessWarningService;
            this.remoteAccessCameraProvider = remoteAccessCameraProvider;

            // The bulk commands' predicates read RemoteCameras, so their enabled state changes
            // only when RefreshMultiPortViewItems triggers a requery.
            SetPasswordCommand = new RelayCommand(SetPassword);
            SignInCommand = new RelayCommandAsync(SignInAsync);
            DisableAllItemsCommand = new RelayCommand(DisableAllItems, CanDisableAllItems);
            EnableAllItemsCommand = new RelayCommand(EnableAllItems, CanEnableAllItems);
            RetrySiteUploadCommand = new RelayCommandAsync(UploadSiteAsync);
            RefreshAllItemsCommand = new RelayCommandAsync(RefreshAllItemsAsync, CanRefreshAllItems);

            // Starts empty and is populated only by FillRemoteCameras.
            RemoteCameras = new ObservableCollection<IRemoteAccessCameraViewModel>();
        }
        #endregion

        #region Properties
        public ObservableCollection<IRemoteAccessCameraViewModel> RemoteCameras { get; private set; }
        public System.Windows.Input.ICommand SetPasswordCommand { get; private set; }
        public RelayCommandAsync SignInCommand { get; private set; }
        public System.Windows.Input.ICommand DisableAllItemsCommand { get; private set; }
        public System.Windows.Input.ICommand EnableAllItemsCommand { get; private set; }
        public RelayCommandAsync RefreshAllItemsCommand { get; private set; }
        public RelayCommandAsync RetrySiteUploadCommand { get; private set; }
        public string Title
        {
            get { return Resources.RemoteAccessControl_Title; }
        }
        public string ToolTip
        {
            get { return Resources.RemoteAccessControl_ToolTip; }
        }
        public HelpId HelpId
        {
            get { return HelpId.RemoteAccess; }
        }

        public bool IsShowingInternetSiteProgress
        {
            get
            {
                return this.Get<bool>("IsShowingInternetSiteProgress");
            }
            private set
            {
                // Every visibility getter reads this flag, so all properties are re-notified;
                // otherwise the pages would not switch when an upload starts or ends.
                this.Set<bool>(value, "IsShowingInternetSiteProgress");
                this.NotifyAllPropertiesChanged();
            }
        }

        public Visibility PasswordWarningVisibility
        {
            get
            {
                // Shown to a signed-in user whose site has no password protection, and only while
                // no upload is running.
                if (!changePasswordService.IsPasswordProtected &&
                    !IsShowingInternetSiteProgress &&
                    tokenCredentialsService.HasCredentials)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility NotInternetSiteWarningVisibility
        {
            get
            {
                // Shown when signed in and password protected, but the current site is still not
                // an internet site.
                if (changePasswordService.IsPasswordProtected &&
                    !IsShowingInternetSiteProgress &&
                    tokenCredentialsService.HasCredentials &&
                    !siteService.CurrentSite.IsInternetSite)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility SignInPageVisibility
        {
            get
            {
                // While no upload runs, this is the exact complement of CameraListPageVisibility;
                // during an upload both are collapsed.
                if (!IsShowingInternetSiteProgress && !tokenCredentialsService.HasCredentials)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility CameraListPageVisibility
        {
            get
            {
                if (!tokenCredentialsService.HasCredentials ||
                    IsShowingInternetSiteProgress)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool IsCameraListPageEnabled
        {
            // The camera list can be shown yet stay disabled until the current site is an internet
            // site.
            get { return siteService.CurrentSite.IsInternetSite; }
        }
        #endregion

        #region Methods
        public override async Task OnLoadedAsync()
        {
            await SyncSiteAndCamerasAsync();
        }

        /// <summary>
        /// The upload comes first so that rows and visibilities computed afterwards see the
        /// resulting site state.
        /// </summary>
        public async Task SyncSiteAndCamerasAsync()
        {
            await UploadSiteAsync();
            FillRemoteCameras();
            NotifyAllPropertiesChanged();
        }

        private void SetPassword()
        {
            Log.Info("ControlEvent - Set Admin Site password");
            userAccountManager.EditAdmin(this);
            // Rows and bindings are rebuilt after the admin edit so the page reflects any new
            // password state.
            FillRemoteCameras();
            NotifyAllPropertiesChanged();
        }

        private void FillRemoteCameras()
        {
            // The check and the set happen under one lock, so only one concurrent caller proceeds
            // to rebuild.
            lock (syncRoot)
            {
                if (isFillingCameras)
                {
                    return;
                }

                isFillingCameras = true;
            }

            // Cleared unconditionally, so without credentials the list ends up empty.
            RemoteCameras.Clear();

            if (tokenCredentialsService.HasCredentials)
            {
                foreach (var camera in this.cameraService.Cameras)
                {
                    // Captured in a local so each callback filters on the serial number of the
                    // camera it was created for.
                    var serialNumber = camera.SerialNumber;
                    RemoteAccessCameraParameters remoteCameraParameters =
                            new RemoteAccessCameraParameters(camera, (isTicked, isConfigurable, status) =>
                                {
                                    // A status change reported by one row is applied to every row
                                    // with the same serial number, not only the reporting one.
                                    RefreshMultiPortViewItems(serialNumber, isTicked, isConfigurable, status);
                                });

                    RemoteCameras.Add(remoteAccessCameraProvider(remoteCameraParameters));
                }
            }

            lock (syncRoot)
            {
                isFillingCameras = false;
            }
        }

        private bool CanEnableAllItems()
        {
            // Available when at least one configurable row is disabled; CanDisableAllItems is the
            // mirror case.
            return this.RemoteCameras.Any(item => !item.IsEnabled && item.IsConfigurable);
        }

        private bool CanDisableAllItems()
        {
            return this.RemoteCameras.Any(item => item.IsEnabled && item.IsConfigurable);
        }

        private bool CanRefreshAllItems()
        {
            // Available if any row is outside the three transitional statuses, yet the refresh
            // itself then checks every row, including transitional ones.
            return this.RemoteCameras.Any(item => item.Status != AcapStatus.ConfiguringRemote &&
                                                  item.Status != AcapStatus.Deconfiguring &&
                                                  item.Status != AcapStatus.TurningOn);
        }

        private void EnableAllItems()
        {
            Log.Info("ControlEvent - Enable Remote Access for all cameras");
            // Distinct keeps the first row per serial number; with rows whose serials are X, X and
            // Y, only the first X row and the Y row are considered.
            var distinctCamerasById = this.RemoteCameras.Distinct((t, a) => t.SerialNumber == a.SerialNumber);
            foreach (var remoteCamera in distinctCamerasById.Where(c => c.IsConfigurable && !c.IsEnabled))
            {
                remoteCamera.IsEnabled = true;
            }
        }

        private void DisableAllItems()
        {
            Log.Info("ControlEvent - Disable Remote Access for all cameras");
            // The warning service is told whether any row is currently remote; if it returns
            // false, no row is changed.
            if (!this.remoteAccessWarningService.DisableRemoteAccess(this, this.RemoteCameras.Any(c => c.IsRemote)))
            {
                return;
            }

            var distinctCamerasById = this.RemoteCameras.Distinct((t, a) => t.SerialNumber == a.SerialNumber);
            foreach (var remoteCamera in distinctCamerasById.Where(c => c.IsConfigurable && c.IsEnabled))
            {
                remoteCamera.IsEnabled = false;
            }
        }

        private async Task UploadSiteAsync()
        {
            // Internet sites skip the upload entirely; for others the progress flag brackets the
            // await so both pages stay collapsed meanwhile.
            if (!siteService.CurrentSite.IsInternetSite)
            {
                IsShowingInternetSiteProgress = true;

                // Passing CancellationToken.None means the page cannot cancel this upload.
                await internetSiteSyncService.SynchronizeAsync(false, System.Threading.CancellationToken.None);

                IsShowingInternetSiteProgress = false;
            }
        }

        private async Task SignInAsync()
        {
            Log.Info("ControlEvent - Sign in to SolmeBex");
            // Sign-in completes synchronously before the site upload and row rebuild run.
            signInService.SignIn(this, false, false);
            await SyncSiteAndCamerasAsync();
        }

        private async Task RefreshAllItemsAsync()
        {
            Log.Info("ControlEvent - Refresh Remote Access info for all cameras");
            // ToList starts every row's status check at once; WhenAll then waits for all of them
            // and surfaces any failures together.
            List<Task> refreshTasks = RemoteCameras.Select(viewmodel => viewmodel.CheckStatusAsync(System.Threading.CancellationToken.None)).ToList();

            await Task.WhenAll(refreshTasks);
        }

        private void RefreshMultiPortViewItems(string serialNumber, bool ticked, bool configurable, AcapStatus status)
        {
            foreach (IRemoteAccessCameraViewModel remoteCamera in RemoteCameras.Where(s => s.SerialNumber == serialNumber))
            {
                remoteCamera.UpdateStatus(ticked, configurable, status);
            }

            // Row status affects CanEnableAllItems, CanDisableAllItems and CanRefreshAllItems, so
            // command availability is re-evaluated after each update.
            this.commandManagerService.InvalidateRequerySuggested();
        }
        #endregion
    }
}
