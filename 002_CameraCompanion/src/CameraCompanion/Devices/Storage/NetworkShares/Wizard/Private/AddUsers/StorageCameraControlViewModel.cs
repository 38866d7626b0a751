/*
 * Holds one camera's typed user name and password, the share the camera is to use, and the status
 * of its last test. Setting a user reports the share with those credentials as Working, has the
 * camera test it and reports the outcome. Removing a user cancels any test and reports the share
 * without credentials as Untested. Only the newest test holds a live token, because starting one
 * cancels the previous one. The camera's name, snapshot and details are read from the wizard
 * camera view model on every get.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CameraCompanion.Components.SetupWizard.StorageSetup;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddUsers;
using CameraCompanion.SetupWizard;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.AddUsers
{
    /// <summary>
    /// One camera's row on the add users page: the share user the camera records with, set and tested by the camera, or
    /// removed. Each change is reported to the page, which keeps the rows and moves on to the next camera.
    /// </summary>
    internal class StorageCameraControlViewModel : ViewModelBase, IStorageCameraControlViewModel
    {
        /// <summary>
        /// Shared with the page: it supplies the wizard camera and takes each reported share and
        /// status.
        /// </summary>
        private readonly StorageCameraInformation information;
        private readonly INetworkShareTester networkShareTester;
        /// <summary>
        /// The token source of the newest test, replaced for each test; cancelling it makes that
        /// test report Canceled.
        /// </summary>
        private CancellationTokenSource testCancellation;

        public StorageCameraControlViewModel(StorageCameraInformation information, INetworkShareTester networkShareTester)
        {
            this.information = information;
            this.networkShareTester = networkShareTester;
            // Taken once here, whereas the name, snapshot and camera details below are read afresh
            // on each get.
            ShareDeviceInfo = information.WizardStorageCameraViewModel.NetworkShareInfo;
            // Starting as Untested keeps the warning icon collapsed.
            ShareTestStatus = NetworkShareStatus.Untested;
            SetUserCommand = new RelayCommandAsync(SetUserAsync);
            CancelCommand = new RelayCommand(CancelTest);
            RemoveUserCommand = new RelayCommand(RemoveUser);
            // Only the user name is validated; the password has no validator.
            RegisterValidators(() => UserName, new NetworkShareUserNameValidator());
        }

        public RelayCommandAsync SetUserCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand RemoveUserCommand { get; private set; }

        public string CameraName
        {
            get { return information.WizardStorageCameraViewModel.CameraName; }
        }

        public string UserName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Password
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool IsUserNameFocused
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public NetworkShareInfo ShareDeviceInfo
        {
            get { return Get<NetworkShareInfo>(); }
            set { Set(value); }
        }

        public ImageSource Snapshot
        {
            get { return information.WizardStorageCameraViewModel.Snapshot; }
        }

        public string SerialNumber
        {
            get { return Camera.SerialNumber; }
        }

        public string Address
        {
            get { return Camera.Address; }
        }

        public int Port
        {
            get { return Camera.Port; }
        }

        public int VideoSourceIndex
        {
            get { return Camera.VideoSourceIndex; }
        }

        public NetworkShareStatus ShareTestStatus
        {
            get { return Get<NetworkShareStatus>(); }
            set
            {
                Set(value);
                // Announces every property, because WarningIconVisibility depends on the status
                // but raises no change of its own.
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>Shown when the camera could not use the share with the user it was given.</summary>
        public Visibility WarningIconVisibility
        {
            get
            {
                // Ok, Untested, Default and Working count as no failure; any other value, Canceled
                // included, shows the icon.
                bool failed = ShareTestStatus != NetworkShareStatus.Ok && ShareTestStatus != NetworkShareStatus.Untested
                              && ShareTestStatus != NetworkShareStatus.Default && ShareTestStatus != NetworkShareStatus.Working;
                return failed ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private WizardCamera Camera
        {
            get { return information.WizardStorageCameraViewModel.Camera; }
        }

        /// <summary>
        /// Resets only the row's fields: a running test is not cancelled and nothing is reported to
        /// the page.
        /// </summary>
        public void ClearCredentials()
        {
            UserName = null;
            Password = null;
            ShareTestStatus = NetworkShareStatus.Untested;
        }

        public async Task TestNetworkShareAsync(NetworkShareInfo shareInfo)
        {
            // The earlier test's token is cancelled before the new source is made. That earlier
            // test still reports, as Canceled, once its await returns.
            CancelTest();
            testCancellation = new CancellationTokenSource();
            // Held locally so that the check after the await looks at this test's token even if a
            // newer test has replaced the field.
            CancellationToken ct = testCancellation.Token;
            NetworkShareStatus status = await networkShareTester.TestShareAsync(shareInfo, Camera, ct);
            // A result that arrives after cancellation is reported as Canceled, whatever the
            // tester returned.
            if (ct.IsCancellationRequested)
            {
                status = NetworkShareStatus.Canceled;
            }

            Log.Info("Share {0} with user {1} tested by camera {2}: {3}", shareInfo.Path, shareInfo.UserName, SerialNumber, status);
            // The outcome goes only to the page; this row's ShareTestStatus is not set here.
            information.ReportUpdates(SerialNumber, shareInfo, status);
        }

        /// <summary>
        /// Fetches nothing: the snapshot is read from the wizard view model, so announcing every
        /// property makes the view read it again.
        /// </summary>
        public Task FetchSnapshotAsync()
        {
            NotifyAllPropertiesChanged();
            return TaskBuilder.FromIsCompleted();
        }

        private async Task SetUserAsync()
        {
            // The row's share, with the typed user name and password added.
            var shareInfo = new NetworkShareInfo(ShareDeviceInfo.NiceName, ShareDeviceInfo.Address, ShareDeviceInfo.ShareName, UserName, Password);
            // A user already given to another camera is only logged, and the test still runs.
            if (information.CheckForDuplicates(shareInfo))
            {
                Log.Info("The user {0} is given to more than one camera", UserName);
            }

            // Reported before the test starts, so the page holds Working for this camera while the
            // test runs.
            information.ReportUpdates(SerialNumber, shareInfo, NetworkShareStatus.Working);
            await TestNetworkShareAsync(shareInfo);
        }

        private void CancelTest()
        {
            // Does nothing until a first test has been started.
            if (testCancellation != null)
            {
                testCancellation.Cancel();
            }
        }

        private void RemoveUser()
        {
            CancelTest();
            // The share is reported without credentials and as Untested, while the typed user name
            // and password stay in the row.
            information.ReportUpdates(SerialNumber, new NetworkShareInfo(ShareDeviceInfo.NiceName, ShareDeviceInfo.Address, ShareDeviceInfo.ShareName),
                NetworkShareStatus.Untested);
        }
    }
}
