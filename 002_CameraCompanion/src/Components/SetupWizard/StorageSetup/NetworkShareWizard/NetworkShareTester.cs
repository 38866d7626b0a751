/*
 * Tests whether a camera can mount and use a network share and maps the outcome to the wizard's
 * NetworkShareStatus. TestShareAsync asks the storage service to test the share. When that test
 * says Ok for a named user, a second test with the same user and a random password checks the
 * first answer, and only a MountError from that probe lets the Ok stand. VAPIX failures end as
 * GeneralError and cancellation as Canceled, while other exceptions pass to the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Shares;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    public class NetworkShareTester : INetworkShareTester
    {
        private readonly IStorageService storageService;
        
        public NetworkShareTester(IStorageService storageService)
        {
            this.storageService = storageService;
        }

        public async Task<NetworkShareStatus> TestShareAsync(
            NetworkShareInfo networkShareInfo,
            CameraCompanion.SetupWizard.WizardCamera cameraToTest,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both arguments are checked before logging, which reads the share path and the camera
            // address.
            Parameter.RequiresNotNull(networkShareInfo, "networkShareInfo");
            Parameter.RequiresNotNull(cameraToTest, "cameraToTest");

            Log.Info(
                "Network share test for {0} started on device: {1}:{2}.",
                networkShareInfo.Path,
                cameraToTest.Address,
                cameraToTest.Port);

            var status = NetworkShareStatus.GeneralError;

            try
            {
                var result = await this.storageService
                    .TestNetworkShareAsync(
                        cameraToTest.Address,
                        cameraToTest.Port,
                        cameraToTest.Credentials,
                        networkShareInfo,
                        cancellationToken);

                // There is a known issue in firmware 6.0x+ when test network share could return 
                // NetworkShareTestResult.Ok for an non-existing user/password combination.
                // Hence to prevent false positive we test network share with a random password.
                if (result == NetworkShareTestResult.Ok && !networkShareInfo.IsAnonymousUser)
                {
                    // The probe copies the name, address, share and user from the input but uses a
                    // fresh GUID string as the password. This costs a second round trip on every
                    // successful non-anonymous test.
                    var randomUserResult = await this.storageService.TestNetworkShareAsync(
                                               cameraToTest.Address,
                                               cameraToTest.Port,
                                               cameraToTest.Credentials,
                                               new NetworkShareInfo(
                                                   networkShareInfo.NiceName,
                                                   networkShareInfo.Address,
                                                   networkShareInfo.ShareName,
                                                   networkShareInfo.UserName,
                                                   Guid.NewGuid().ToString()),
                                               cancellationToken);

                    // Any probe result other than MountError, including Ok, ContactError or
                    // ReadError, makes the first Ok untrustworthy. MountError is then returned at
                    // once, skipping the final log and StatusConverter.
                    if (randomUserResult != NetworkShareTestResult.MountError)
                    {
                        Log.Info(
                            "Network share test finished for device: {0}:{1}. User: {2} does not exists.", 
                            cameraToTest.Address,
                            cameraToTest.Port,
                            networkShareInfo.UserName);

                        return NetworkShareStatus.MountError;
                    }
                }

                Log.Info(
                    "Network share test finished for device: {0}:{1}, {2}.", 
                    cameraToTest.Address,
                    cameraToTest.Port,
                    result);

                // Example: a first result of WriteError reaches here and is mapped directly, as
                // does Ok with an anonymous user or an Ok whose probe was rejected.
                status = StatusConverter(result);
            }
            catch (VapixException ex)
            {
                Log.Warn(
                    "Could not execute the network share test for device: {0}:{1}, {2}",
                    cameraToTest.Address,
                    cameraToTest.Port,
                    ex);

                status = NetworkShareStatus.GeneralError;
            }
            catch (OperationCanceledException)
            {
                // Cancellation through the token is reported as a status rather than rethrown, so
                // callers see Canceled instead of an exception.
                status = NetworkShareStatus.Canceled;
            }

            return status;
        }

        /// <summary>
        /// Maps test results one to one, except that ContactError and CannotReachDevice both become
        /// ContactError. Any unlisted value falls to GeneralError.
        /// </summary>
        private static NetworkShareStatus StatusConverter(NetworkShareTestResult result)
        {
            switch (result)
            {
                case NetworkShareTestResult.Ok:
                    return NetworkShareStatus.Ok;
                case NetworkShareTestResult.ContactError:
                case NetworkShareTestResult.CannotReachDevice:
                    return NetworkShareStatus.ContactError;
                case NetworkShareTestResult.MountError:
                    return NetworkShareStatus.MountError;
                case NetworkShareTestResult.ReadError:
                    return NetworkShareStatus.ReadError;
                case NetworkShareTestResult.WriteError:
                    return NetworkShareStatus.WriteError;
                default:
                    return NetworkShareStatus.GeneralError;
            }
        }
    }
}
