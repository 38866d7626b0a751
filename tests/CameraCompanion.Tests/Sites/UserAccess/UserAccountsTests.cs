/*
 * Exercises the site's operator and viewer accounts and the administrator password across the
 * cameras of a StandInNetwork, driving IUserAccessService, IAccountService, IChangePasswordService
 * and IUserCredentialsVerifier from a StandInProgram. Most tests add the network's cameras to the
 * site with AddAllCameras and act through the program's services. They then check the users each
 * camera holds and the states GetAccountStatesAsync reports. An unreachable camera is made by
 * adding a Camera at a loopback port from ClosedPort, so per-camera error reports can be checked
 * next to cameras that answer. The validation-rule tests need no network.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Configuration.Sites.UserAccess;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Xunit;

namespace CameraCompanion.Tests.Sites.UserAccess
{
    /// <summary>
    /// The operator, viewer and administrator accounts on the cameras of the site, through the program's user access and change password services and the
    /// Vapix users client, against the stand-in cameras. The dialogs that ask for the passwords (UserAccountManager) show
    /// WPF windows and are left out; their view model's rules are checked here.
    /// </summary>
    public class UserAccountsTests
    {
        /// <summary>
        /// The tests find the accounts on the cameras by these user names.
        /// </summary>
        private const string Operator = "ACCOperator";
        private const string Viewer = "ACCViewer";

        [Fact]
        public async Task OperatorAccountEnabledIsOnEveryCameraOfTheSite()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                AddAllCameras(program, network);

                // The first argument is the account's password, checked below against each
                // camera's stored user. True grants the PTZ right.
                var result = await program.Resolve<IUserAccessService>().AddOrUpdateOperatorAccountAsync("operator1", true);

                Assert.True(result.Successful);
                foreach (var camera in network.Cameras)
                {
                    var account = camera.Users.Single(user => user.Name == Operator);
                    Assert.Equal("operator1", account.Password);
                    Assert.True(account.HasPtz);
                }

                var states = await program.Resolve<IUserAccessService>().GetAccountStatesAsync();
                // The viewer account was never created, so its state is OnNoCameras while the
                // operator's is OnAllCameras.
                Assert.Equal(AccountExist.OnAllCameras, states.OperatorAccount.AccountExist);
                Assert.True(states.OperatorAccount.HasPassword);
                Assert.True(states.OperatorAccount.CanUsePtz);
                Assert.Equal(AccountExist.OnNoCameras, states.ViewerAccount.AccountExist);
            }
        }

        [Fact]
        public async Task EditedAccountTakesTheNewPasswordAndPtzRightOnEveryCamera()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                AddAllCameras(program, network);
                var userAccess = program.Resolve<IUserAccessService>();
                // The viewer is first created with PTZ, then updated without it. This shows that
                // an update replaces both the password and the PTZ right on every camera.
                await userAccess.AddOrUpdateViewerAccountAsync("viewer1", true);

                var result = await userAccess.AddOrUpdateViewerAccountAsync("viewer2", false);

                Assert.True(result.Successful);
                Assert.All(network.Cameras, camera =>
                {
                    var account = camera.Users.Single(user => user.Name == Viewer);
                    Assert.Equal("viewer2", account.Password);
                    Assert.False(account.HasPtz);
                });
                Assert.False((await userAccess.GetAccountStatesAsync()).ViewerAccount.CanUsePtz);
            }
        }

        [Fact]
        public async Task AccountWithoutAPasswordOfItsOwnHasTheDefaultPassword()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                AddAllCameras(program, network);
                var userAccess = program.Resolve<IUserAccessService>();

                // The dialog without "use a password" gives the manager the cameras' default password.
                await userAccess.AddOrUpdateOperatorAccountAsync("pass", false);

                // The password passed was "pass", the default password, so the state reports
                // HasPassword false even though the account exists on every camera.
                var operatorAccount = (await userAccess.GetAccountStatesAsync()).OperatorAccount;
                Assert.Equal(AccountExist.OnAllCameras, operatorAccount.AccountExist);
                Assert.False(operatorAccount.HasPassword);
            }
        }

        [Fact]
        public async Task ViewerDisabledIsRemovedFromEveryCamera()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                AddAllCameras(program, network);
                var userAccess = program.Resolve<IUserAccessService>();
                // Both accounts are created, so the removal can be shown to touch only the viewer.
                await userAccess.AddOrUpdateViewerAccountAsync("viewer1", false);
                await userAccess.AddOrUpdateOperatorAccountAsync("operator1", false);

                var result = await userAccess.RemoveViewerAccountAsync();

                Assert.True(result.Successful);
                Assert.All(network.Cameras, camera => Assert.DoesNotContain(camera.Users, user => user.Name == Viewer));
                // The operator account is still on every camera after the viewer is removed.
                Assert.All(network.Cameras, camera => Assert.Contains(camera.Users, user => user.Name == Operator));
                var states = await userAccess.GetAccountStatesAsync();
                Assert.Equal(AccountExist.OnNoCameras, states.ViewerAccount.AccountExist);
                Assert.Equal(AccountExist.OnAllCameras, states.OperatorAccount.AccountExist);
            }
        }

        [Fact]
        public async Task AccountOnSomeCamerasOnlyIsReportedSoAndDisablingRemovesItWhereItIs()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                // The returned Camera objects are kept so the first can be handed to
                // IAccountService on its own.
                var cameras = AddAllCameras(program, network);

                // A camera added to the site later lacks the account.
                await program.Resolve<IAccountService>().AddOrUpdateViewerAccountAsync(cameras[0].ToVapixDevice(), "viewer1", false);
                // IAccountService works on one device, so only the first camera has the viewer
                // account. GetAccountStatesAsync reports that as OnSomeCameras.
                var userAccess = program.Resolve<IUserAccessService>();
                Assert.Equal(AccountExist.OnSomeCameras, (await userAccess.GetAccountStatesAsync()).ViewerAccount.AccountExist);

                // Removal succeeds even though the other cameras have no viewer account to delete.
                var result = await userAccess.RemoveViewerAccountAsync();

                Assert.True(result.Successful);
                Assert.All(network.Cameras, camera => Assert.DoesNotContain(camera.Users, user => user.Name == Viewer));
            }
        }

        [Fact]
        public async Task AccountsChangeWithoutErrorWhereNoCameraHasOrNeedsThem()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                // No cameras are on the site yet, and every call must still report success, so an
                // empty camera set is not a failure.
                var userAccess = program.Resolve<IUserAccessService>();

                // A site without cameras yet.
                Assert.True((await userAccess.AddOrUpdateOperatorAccountAsync("operator1", false)).Successful);
                Assert.True((await userAccess.AddOrUpdateViewerAccountAsync("viewer1", false)).Successful);
                Assert.True((await userAccess.RemoveOperatorAccountAsync()).Successful);

                // Cameras that do not have the account.
                AddAllCameras(program, network);
                // The viewer account was created while the site had no cameras, so none of the
                // added cameras has it, and removing it must still succeed.
                Assert.True((await userAccess.RemoveViewerAccountAsync()).Successful);
            }
        }

        [Fact]
        public async Task UnreachableCameraIsReportedAndTheOthersGetAndLoseTheAccount()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                AddAllCameras(program, network);
                // The extra camera has empty credentials and a port from ClosedPort, so requests
                // to it fail while the network's cameras answer.
                var id = new CameraId(Guid.NewGuid());
                program.Resolve<ICameraService>().AddRange(new[]
                {
                    new Camera(id, "M1065-LW", "127.0.0.1", ClosedPort(), "5CF2A01000FF", new NetworkCredential(), 0)
                });
                var userAccess = program.Resolve<IUserAccessService>();

                var result = await userAccess.AddOrUpdateOperatorAccountAsync("operator1", false);

                // One failing camera makes the whole result unsuccessful. CamerasWithError names
                // only that camera, and the cameras that answer are still changed.
                Assert.False(result.Successful);
                Assert.Equal(new[] { id }, result.CamerasWithError.Select(camera => camera.Id));
                Assert.All(network.Cameras, camera => Assert.Contains(camera.Users, user => user.Name == Operator));

                // The state is read from the cameras that answer.
                Assert.Equal(AccountExist.OnAllCameras, (await userAccess.GetAccountStatesAsync()).OperatorAccount.AccountExist);

                // Removal works the same way: the cameras that answer lose the account, and the
                // unreachable one is reported.
                var removed = await userAccess.RemoveOperatorAccountAsync();

                Assert.False(removed.Successful);
                Assert.Equal(new[] { id }, removed.CamerasWithError.Select(camera => camera.Id));
                Assert.All(network.Cameras, camera => Assert.DoesNotContain(camera.Users, user => user.Name == Operator));
            }
        }

        [Fact]
        public async Task CameraAcceptsTheAccountsPasswordAndRefusesAWrongOne()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = AddAllCameras(program, network)[0];
                await program.Resolve<IUserAccessService>().AddOrUpdateOperatorAccountAsync("operator1", false);
                var verifier = program.Resolve<IUserCredentialsVerifier>();
                // The connection is built from the serial number, address and port of the camera
                // as it was added to the site.
                var connection = new DeviceConnectionInfo(camera.SerialNumber, camera.Address, camera.Port);

                // The correct operator password passes and a different one is refused. The same
                // password checked as the viewer's fails, because no viewer was created. The
                // camera's admin credentials pass the admin check.
                Assert.True(await verifier.IsOperatorPasswordAsync(connection, "operator1", CancellationToken.None));
                Assert.False(await verifier.IsOperatorPasswordAsync(connection, "operator2", CancellationToken.None));
                Assert.False(await verifier.IsViewerPasswordAsync(connection, "operator1", CancellationToken.None));
                Assert.True(await verifier.IsAdminPasswordAsync(connection, network.Cameras[0].AdminCredentials.Password, CancellationToken.None));
            }
        }

        [Fact]
        public void AccountPasswordMustBeItsOwnAndConfirmed()
        {
            // The rules that the account dialog's view model sets on its password boxes (it cannot be made here: its
            // help launcher is a WPF window).
            var password = new PasswordValidationRule(false, "sitepassword1");

            // With false as the first argument and the site password as the second, the rule
            // accepts a password of the account's own. It refuses an empty one, the site password,
            // the default "pass" and "op-1".
            Assert.True(password.Validate("operator1"));
            foreach (var refused in new[] { string.Empty, "sitepassword1", "pass", "op-1" })
            {
                // The refused value is the assertion's message, so a failure names it. Each
                // refusal must also set an error message.
                Assert.False(password.Validate(refused), refused);
                Assert.False(string.IsNullOrEmpty(password.ErrorMessage));
            }

            // The administrator's new password may be the present one.
            Assert.True(new PasswordValidationRule(true, "sitepassword1").Validate("sitepassword1"));

            // The confirmation rule reads the first entry through a delegate at each Validate
            // call, so changing entered changes what it compares against.
            var entered = "operator1";
            var confirm = new EqualPasswordValidationRule(() => entered);
            Assert.True(confirm.Validate("operator1"));
            Assert.False(confirm.Validate("operator2"));
            // Once the first entry is empty, any confirmation passes.
            entered = string.Empty;
            Assert.True(confirm.Validate("operator2"));
        }

        [Fact]
        public void CurrentAdministratorPasswordMustBeTheSitesPassword()
        {
            // The delegate supplies the site's current password. Only an exact match passes, and
            // an empty entry is refused.
            var rule = new CurrentPasswordValidationRule(() => "site-password");

            Assert.True(rule.Validate("site-password"));
            Assert.False(rule.Validate("wrong-password"));
            Assert.False(string.IsNullOrEmpty(rule.ErrorMessage));
            Assert.False(rule.Validate(string.Empty));
        }

        [Fact]
        public async Task AdminPasswordChangedOnEveryCameraBecomesTheSitePassword()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                AddAllCameras(program, network);
                var changePassword = program.Resolve<IChangePasswordService>();
                // The handler keeps the event arguments so IsPasswordRemoved can be checked after
                // the change.
                PasswordChangedEventArgs changed = null;
                changePassword.PasswordChanged += (sender, e) => changed = e;

                var results = await changePassword.ChangePasswordAsync("admin-secret");

                // One result comes back for each camera, and each must be Ok.
                Assert.All(results, result => Assert.Equal(ChangePasswordResultType.Ok, result.ResultType));
                Assert.Equal(network.Cameras.Count, results.Count);
                // The admin user name is read from the first camera and then looked up on every
                // camera.
                var admin = network.Cameras[0].AdminCredentials.UserName;
                Assert.All(network.Cameras, camera => Assert.Equal("admin-secret", camera.Users.Single(user => user.Name == admin).Password));
                // A successful change also becomes the site password and the password stored with
                // each camera in ICameraService.
                Assert.Equal("admin-secret", program.Resolve<IPasswordService>().Password);
                Assert.All(program.Resolve<ICameraService>().Cameras, camera => Assert.Equal("admin-secret", camera.Credentials.Password));
                Assert.True(changePassword.IsPasswordProtected);
                Assert.False(changed.IsPasswordRemoved);
            }
        }

        [Fact]
        public async Task AdminPasswordIsKeptWhenNoCameraTakesTheNewOneAndAnUnreachableCameraIsReported()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                // The only camera on the site is unreachable, so no camera can take the new
                // password.
                program.Resolve<ICameraService>().AddRange(new[]
                {
                    new Camera(new CameraId(Guid.NewGuid()), "M1065-LW", "127.0.0.1", ClosedPort(), "5CF2A01000FF", new NetworkCredential(), 0)
                });
                var oldPassword = program.Resolve<IPasswordService>().Password;
                var changePassword = program.Resolve<IChangePasswordService>();
                var raised = false;
                changePassword.PasswordChanged += (sender, e) => raised = true;

                var results = await changePassword.ChangePasswordAsync("admin-secret");

                // That camera reports NoContact. The site password stays as it was, and
                // PasswordChanged is not raised.
                Assert.Equal(ChangePasswordResultType.NoContact, results.Single().ResultType);
                Assert.Equal(oldPassword, program.Resolve<IPasswordService>().Password);
                Assert.False(raised);
            }
        }

        /// <summary>
        /// Adds each network camera through StandInProgram.AddToSite and returns the site's Camera
        /// objects in network order.
        /// </summary>
        private static Camera[] AddAllCameras(StandInProgram program, StandInNetwork network)
        {
            return network.Cameras.Select(camera => program.AddToSite(camera)).ToArray();
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick a free loopback port. Stopping the listener leaves
        /// it closed, though another process could take it before the test connects.
        /// </summary>
        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
