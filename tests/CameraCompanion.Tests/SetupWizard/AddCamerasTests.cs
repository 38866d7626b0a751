/*
 * Drives the add-cameras flow without the page: SearchAsync collects the devices that discovery
 * reports, and ItemList resolves the discovered and password item factories from the
 * StandInProgram container, with its own methods as the append callbacks. Each connect or password
 * check ends by handing parameters to one of those callbacks, so the tests assert on ItemList's
 * three lists in place of the page's list. Other tests feed hand-made InternetSite values or a
 * real web-services round trip into the other-sites filter, and check the ordering rules of
 * CameraCollection. DevicesFileWithPassword writes a changed copy of the default devices file,
 * which its caller deletes in a finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.SetupWizard.AddCameras;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Tests.Devices;
using CameraCompanion.Tests.SignIn;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.SetupWizard
{
    /// <summary>
    /// The add-cameras page of the wizards. The page and the add-by-address item take the view service or move the WPF
    /// keyboard focus, so they cannot load here: these tests drive the item view models and services the page builds its
    /// list from (the discovered, password and invalid items, the cameras from other sites) through the program's container,
    /// against the device stand-in, and hand the chosen cameras to the site as the wizard's completion does.
    /// </summary>
    public class AddCamerasTests
    {
        /// <summary>
        /// Serial of the only StandInNetwork camera the first test expects to become a camera item;
        /// every other device there ends up as a NoLocalStorage invalid item.
        /// </summary>
        private const string SerialWithLocalStorage = "5CF2A0100002";
        /// <summary>
        /// Upper bound on how long SearchAsync waits for discovery to report the expected number of
        /// devices.
        /// </summary>
        private static readonly TimeSpan SearchTime = TimeSpan.FromSeconds(20);

        [Fact]
        public async Task CamerasFoundOnTheNetworkAreAddedToTheCurrentSite()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                // Waits until one device per network camera has been reported, or until SearchTime
                // runs out, whichever comes first.
                var found = await SearchAsync(program.Resolve<IDeviceDiscoveryService>(), network.Cameras.Count);
                // The first camera's admin password is handed to every discovered item as the site
                // password.
                var list = new ItemList(program, network.Cameras[0].AdminCredentials.Password);
                foreach (var device in found)
                {
                    // Each ConnectAsync ends in exactly one append callback, so after the loop the
                    // three lists together describe every found device.
                    await list.Discovered(device).ConnectAsync();
                }

                var camera = Assert.Single(list.CameraItems);
                Assert.Equal(SerialWithLocalStorage, camera.SerialNumber);
                // The item must carry the device's own port, not only its address.
                Assert.Equal(network.Device(SerialWithLocalStorage).Port, camera.Port);
                Assert.All(list.InvalidItems, item => Assert.Equal(CameraItemStatus.NoLocalStorage, item.Status));
                // With one accepted camera, every other camera, Cameras.Count - 1 of them, has to
                // be an invalid item.
                Assert.Equal(network.Cameras.Count - 1, list.InvalidItems.Count);

                // The user name comes from the item, the password is the site password;
                // ConvertToAddableCamera receives both.
                var siteCredentials = new NetworkCredential(camera.Credentials.UserName, network.Cameras[0].AdminCredentials.Password);
                // Fills WizardCamera from the item the way the wizard's completion does; the name
                // falls back to ModelName when ViewAreaName is null, and a VideoSourceCount above
                // 1 becomes the multi-source flag.
                var chosen = new WizardCamera(camera.ViewAreaName ?? camera.ModelName, camera.Address, camera.Port, camera.SerialNumber,
                    camera.Credentials, camera.VideoSourceIndex, camera.ModelName, camera.HasPirSupport, camera.VideoSourceCount > 1,
                    camera.IsMultipleViewDevice, camera.FirmwareVersion, camera.LocalAddressInOriginalSite, camera.IsAddedFromOtherSite);
                // Adding goes through IAddCameraService, so the camera is checked in
                // ICameraService, where the site keeps it.
                await program.Resolve<IAddCameraService>().AddCamerasAndUpdateInternetSiteAsync(new[] { chosen.ConvertToAddableCamera(siteCredentials) });

                var stored = Assert.Single(program.Resolve<ICameraService>().Cameras);
                Assert.Equal(SerialWithLocalStorage, stored.SerialNumber);
                Assert.Equal(camera.Port, stored.Port);
            }
        }

        [Fact]
        public async Task ACameraThatRefusesTheSitePasswordAsksForItsOwnPassword()
        {
            // A devices file in which this camera's root password is "secret", so the site
            // password "pass" used below is refused.
            var devicesFile = DevicesFileWithPassword(SerialWithLocalStorage, "secret");
            // The finally block deletes the temporary devices file even when an assertion fails.
            try
            {
                using (var network = StandInNetwork.Start(devicesFile))
                using (var program = new StandInProgram(network))
                {
                    var device = network.Device(SerialWithLocalStorage);
                    var list = new ItemList(program, "pass");

                    // A refused password sends the item to the password list instead of the camera
                    // list.
                    var status = await list.Discovered(new DeviceConnectionInfo(device.SerialNumber, device.Address, device.Port)).ConnectAsync();

                    Assert.Equal(CameraItemStatus.InvalidCredentials, status);
                    Assert.Empty(list.CameraItems);
                    // Builds the password item view model from the parameters the discovered item
                    // handed on.
                    var passwordItem = list.Password(Assert.Single(list.PasswordItems));
                    Assert.Equal(device.SerialNumber, passwordItem.SerialNumber);

                    // A suggested site password that also fails keeps the status at
                    // InvalidCredentials, with the wrong-site-password message rather than the
                    // incorrect-password one.
                    await passwordItem.RefreshSuggestedCredentialsAsync("another site password");
                    Assert.Equal(CameraItemStatus.InvalidCredentials, passwordItem.Status);
                    Assert.Equal(Resources.PasswordItemViewModel_WrongSitePassword, passwordItem.StatusMessage);

                    // A typed password that fails gives the incorrect-password message and appends
                    // nothing.
                    passwordItem.Password = "wrong";
                    await passwordItem.ValidateCredentialsCommand.ExecuteAsync(null);
                    Assert.Equal(CameraItemStatus.InvalidCredentials, passwordItem.Status);
                    Assert.Equal(Resources.AddCamera_IncorrectPassword, passwordItem.StatusMessage);
                    Assert.Empty(list.CameraItems);

                    // Once the password is right the status turns Ok and the camera item carries
                    // the typed password in its credentials.
                    passwordItem.Password = "secret";
                    await passwordItem.ValidateCredentialsCommand.ExecuteAsync(null);
                    Assert.Equal(CameraItemStatus.Ok, passwordItem.Status);
                    var camera = Assert.Single(list.CameraItems);
                    Assert.Equal(device.SerialNumber, camera.SerialNumber);
                    Assert.Equal("secret", camera.Credentials.Password);
                }
            }
            finally
            {
                File.Delete(devicesFile);
            }
        }

        [Fact]
        public async Task DevicesThatCannotBeAddedBecomeInvalidItemsOrErrors()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var password = network.Cameras[0].AdminCredentials.Password;
                var oldFirmware = network.Device(SerialWithLocalStorage);
                // The version set here makes the connect end in InvalidFirmware instead of a
                // camera item.
                oldFirmware.SetParameter("Properties.Firmware.Version", "5.20.1");
                var list = new ItemList(program, password);

                var status = await list.Discovered(new DeviceConnectionInfo(oldFirmware.SerialNumber, oldFirmware.Address, oldFirmware.Port)).ConnectAsync();
                Assert.Equal(CameraItemStatus.InvalidFirmware, Assert.Single(list.InvalidItems).Status);
                Assert.Empty(list.CameraItems);

                // The same address again: the list already holds an item for it, so the camera is reported listed.
                list.RefuseInvalidItems = true;
                // With RefuseInvalidItems set, AppendInvalid returns false and adds nothing, so
                // InvalidItems stays at one while the item reports AlreadyAvailable.
                status = await list.Discovered(new DeviceConnectionInfo(oldFirmware.SerialNumber, oldFirmware.Address, oldFirmware.Port)).ConnectAsync();
                Assert.Equal(CameraItemStatus.AlreadyAvailable, status);

                // Serial "none" at a port from StandInProgram.FreePort; the test expects the
                // connection to fail with Error.
                var nothing = new DeviceConnectionInfo("none", "127.0.0.1", StandInProgram.FreePort());
                status = await list.Discovered(nothing).ConnectAsync();
                Assert.Equal(CameraItemStatus.Error, status);
                // RefuseInvalidItems is still set, so the count stays at one whatever the failing
                // item hands on.
                Assert.Single(list.InvalidItems);
            }
        }

        [Fact]
        public void CamerasFromOtherSitesLeaveOutTheCurrentSiteAndCamerasAlreadyListedOrAdded()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var inSite = network.Device(SerialWithLocalStorage);
                // Adds one camera to the current site; the other site below lists it with a
                // lower-case serial, so leaving it out shows that serials are compared without
                // regard to case.
                program.AddToSite(inSite);
                var list = new ItemList(program, "pass");
                // A password item for "LISTED" that is already in the page's collection, so the
                // same serial from another site must be left out.
                var listed = new PasswordItemViewModelParameters("127.0.0.1", 8080, "LISTED", list.AppendCamera, list.AppendInvalid, null);
                var discovered = new CameraCollection { list.Password(listed) };

                var other = new InternetSite("2", 1, 1, "other", new[]
                {
                    InternetCamera(inSite.SerialNumber.ToLowerInvariant(), "in the site"),
                    InternetCamera("LISTED", "listed"),
                    InternetCamera("SHOWN", "shown"),
                });
                // A site with the current site's name; all of its cameras are left out, even
                // though "CURRENT" is listed nowhere else.
                var current = new InternetSite("1", 1, 1, program.Resolve<ISiteService>().CurrentSite.Name, new[] { InternetCamera("CURRENT", "current") });

                var cameras = program.Resolve<ICamerasFromOtherSitesService>().GenerateFilteredCameraList(new[] { other, current }, discovered, () => { });

                // Of the four cameras only "SHOWN" passes, and it keeps the name of the site it
                // came from.
                var shown = Assert.Single(cameras);
                Assert.Equal("SHOWN", shown.Serial);
                Assert.Equal("other", shown.SiteName);
            }
        }

        [Fact]
        public async Task TheCamerasOfTheAccountsOtherSitesAreDownloadedForTheList()
        {
            // Two programs share one web-services host and sign in with one account: the first
            // creates "Office" with a camera and synchronizes, and the second downloads the
            // account's sites.
            using (var webServices = new WebServices())
            using (var other = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                await other.SignInAsync(WebServices.Email, WebServices.Password);
                other.Resolve<ISiteService>().AddNewCurrentSite("Office");
                other.Resolve<ICameraListSettingService>().AddRange(new List<StoredCamera>
                {
                    new StoredCamera(new Camera(new CameraId(Guid.NewGuid()), "Entrance", "127.0.0.1", 8090, "ACCC8E000001", new NetworkCredential(), 0))
                });
                // The synchronization puts "Office" and its camera on the web services, where the
                // second program's download can find them.
                await other.Resolve<IInternetSiteSyncService>().SynchronizeAsync(false, CancellationToken.None);
                await program.SignInAsync(WebServices.Email, WebServices.Password);

                // Awaiting UpdateAsync leaves the store finished, which is why IsDownloading is
                // already false below.
                await program.Resolve<IInternetCameraDownloadService>().UpdateAsync();

                var store = program.Resolve<IInternetSiteStore>();
                Assert.False(store.IsDownloading);
                // An empty CameraCollection, so no camera is left out as already listed.
                var cameras = program.Resolve<ICamerasFromOtherSitesService>().GenerateFilteredCameraList(store.GetSites(), new CameraCollection(), () => { });
                var camera = Assert.Single(cameras);
                Assert.Equal("ACCC8E000001", camera.Serial);
                Assert.Equal("Office", camera.SiteName);
                Assert.Equal("Entrance", camera.Name);
            }
        }

        [Fact]
        public void TheListKeepsManualItemsFirstAndDiscoveredItemsBySerialNumber()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var list = new ItemList(program, "pass");
                Func<string, int, bool, IPasswordItemViewModel> item = (serial, port, manual) =>
                    list.Password(new PasswordItemViewModelParameters("127.0.0.1", port, serial, list.AppendCamera, list.AppendInvalid, null, manual));
                var first = item("FIRST", 1, true);
                var cameras = new CameraCollection { first };

                // Discovered items, with the flag false, go after all manual items in serial
                // order, whatever order they come in.
                cameras.InsertAtAppropriateIndex(item("B", 2, false), false);
                cameras.InsertAtAppropriateIndex(item("C", 3, false), false);
                cameras.InsertAtAppropriateIndex(item("A", 4, false), false);
                // A manual item goes after the manual items already present but before every
                // discovered one, giving FIRST, MANUAL, A, B, C.
                cameras.InsertAtAppropriateIndex(item("MANUAL", 5, true), true);
                Assert.Equal(new[] { "FIRST", "MANUAL", "A", "B", "C" }, cameras.Select(c => c.SerialNumber));

                var replacement = item("B2", 6, false);
                // FindPasswordItem looks an item up by address and port; Replace puts the new item
                // at the old one's index, so B2 takes B's place even though it does not sort
                // there.
                cameras.Replace(cameras.FindPasswordItem("127.0.0.1", 2), replacement);
                Assert.Equal(new[] { "FIRST", "MANUAL", "A", "B2", "C" }, cameras.Select(c => c.SerialNumber));
                Assert.Same(replacement, cameras.FindPasswordItem("127.0.0.1", 6));
                Assert.Null(cameras.FindPasswordItem("127.0.0.1", 2));
            }
        }

        private static InternetCamera InternetCamera(string serialNumber, string name)
        {
            // Only the serial number and the name differ between the cameras these tests build.
            return new InternetCamera(serialNumber, name, 0, "192.0.2.1", 80, null, null, null, null, null);
        }

        private static string DevicesFileWithPassword(string serialNumber, string password)
        {
            // Reads the default devices file as plain text and edits it by string search, not as
            // parsed JSON.
            var text = File.ReadAllText(StandInNetwork.DefaultDevicesFile);
            var device = text.IndexOf("\"" + serialNumber + "\"", StringComparison.Ordinal);
            // Searching from the serial's quoted position finds the first root entry with password
            // "pass" after it, so only that device's root password changes.
            var root = text.IndexOf("{ \"name\": \"root\", \"password\": \"pass\"", device, StringComparison.Ordinal);
            // Splices the new password into the text, for example turning "password": "pass" into
            // "password": "secret" for that entry.
            text = text.Substring(0, root) + "{ \"name\": \"root\", \"password\": \"" + password + "\"" +
                   text.Substring(root + "{ \"name\": \"root\", \"password\": \"pass\"".Length);
            // A unique temporary file; the caller deletes it once the network is stopped.
            var file = Path.Combine(Path.GetTempPath(), "cc-devices-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, text);
            return file;
        }

        private static async Task<IList<DeviceConnectionInfo>> SearchAsync(IDeviceDiscoveryService discovery, int expected)
        {
            // Keyed by serial, so a device reported more than once is counted once; the callback
            // writes to it while the loop below reads its Count.
            var found = new ConcurrentDictionary<string, DeviceConnectionInfo>();
            using (var cts = new CancellationTokenSource())
            {
                // The search keeps running until the token is cancelled; each device it reports
                // goes into the dictionary.
                var searching = discovery.GetDeviceAddressesAsync(device => found[device.SerialNumber] = device, cts.Token);
                var deadline = DateTime.UtcNow + SearchTime;
                // Polls every 100 ms until every expected device is in or the deadline has passed.
                while (found.Count < expected && DateTime.UtcNow < deadline)
                {
                    await Task.Delay(100);
                }

                // Cancelling stops the search, and the OperationCanceledException it ends with is
                // the expected ending, so it is swallowed.
                cts.Cancel();
                try
                {
                    await searching;
                }
                catch (OperationCanceledException)
                {
                }
            }

            // A snapshot of the devices found; the order is not defined.
            return found.Values.ToList();
        }

        /// <summary>
        /// The page's list as its append callbacks see it: the items the discovered and password items hand to it.
        /// </summary>
        private sealed class ItemList
        {
            /// <summary>
            /// Resolves the item factories, so each item gets its services from the program's
            /// container.
            /// </summary>
            private readonly StandInProgram program;
            /// <summary>
            /// The site password handed to every discovered item.
            /// </summary>
            private readonly string password;

            public ItemList(StandInProgram program, string password)
            {
                this.program = program;
                this.password = password;
            }

            /// <summary>
            /// When true, AppendInvalid turns items away by returning false.
            /// </summary>
            public bool RefuseInvalidItems { get; set; }

            public List<CameraItemViewModelParameters> CameraItems { get; } = new List<CameraItemViewModelParameters>();

            public List<PasswordItemViewModelParameters> PasswordItems { get; } = new List<PasswordItemViewModelParameters>();

            public List<InvalidItemViewModelParameters> InvalidItems { get; } = new List<InvalidItemViewModelParameters>();

            public IDiscoveredItemViewModel Discovered(DeviceConnectionInfo device)
            {
                // Every discovered item gets this list's three callbacks; the zero, null and false
                // arguments stay the same for all of them.
                var parameters = new DiscoveredItemViewModelParameters(device.Address, device.Port, 0, device.SerialNumber, password,
                    AppendCamera, AppendPassword, AppendInvalid, null, false, false);
                // The factory is resolved anew on every call, so each device gets its own view
                // model.
                return program.Resolve<Func<DiscoveredItemViewModelParameters, IDiscoveredItemViewModel>>()(parameters);
            }

            public IPasswordItemViewModel Password(PasswordItemViewModelParameters parameters)
            {
                return program.Resolve<Func<PasswordItemViewModelParameters, IPasswordItemViewModel>>()(parameters);
            }

            /// <summary>
            /// Always accepts, returning true to the item.
            /// </summary>
            public bool AppendCamera(CameraItemViewModelParameters parameters)
            {
                CameraItems.Add(parameters);
                return true;
            }

            public bool AppendInvalid(InvalidItemViewModelParameters parameters)
            {
                if (RefuseInvalidItems)
                {
                    return false;
                }

                InvalidItems.Add(parameters);
                return true;
            }

            /// <summary>
            /// Private, because only discovered items created in Discovered hand on password
            /// parameters.
            /// </summary>
            private bool AppendPassword(PasswordItemViewModelParameters parameters)
            {
                PasswordItems.Add(parameters);
                return true;
            }
        }
    }
}
