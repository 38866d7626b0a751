/*
 * Reads a camera's one-time setup parameter over VAPIX to tell whether the Remote Access ACAP is
 * waiting for, or ready for, its one-time setup. Both public methods build a VapixDevice from the
 * camera, read the same parameter and treat the value "0" as true.
 * IsAcapWaitingToBeConfiguredAsync reads it once. IsAcapReadyForOneTimeSetupAsync polls it at the
 * interval from ISetupReadyTimeoutProvider until it reads "0", the timeout expires, the caller
 * cancels, or a VAPIX error occurs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.RemoteAccess.Acap.Private.Net;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class OnetimeSetupStatusService : IOnetimeSetupStatusService
    {
        private readonly IDeviceParamClient paramClient;

        private readonly ISetupReadyTimeoutProvider setupReadyTimeoutProvider;

        private readonly string oneTimeSetupParameter = Telvonex.Vapix.Parameters.RemoteAccess.OneTimeSetup;

        public OnetimeSetupStatusService(IDeviceParamClient paramClient, ISetupReadyTimeoutProvider setupReadyTimeoutProvider)
        {
            this.paramClient = paramClient;
            this.setupReadyTimeoutProvider = setupReadyTimeoutProvider;
        }

        public async Task<bool> IsAcapWaitingToBeConfiguredAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            VapixDevice device = new VapixDevice(camera.Address, camera.Port, camera.Credentials);
            
            var requestParameters = new[]
            {
                this.oneTimeSetupParameter
            };

            var nameValueCollection = await this.paramClient.GetParametersAsync(device, requestParameters, ct);

            var oneTimeSetup = nameValueCollection[this.oneTimeSetupParameter];

            // A null value, or any value other than exactly "0" such as "1", gives false.
            return oneTimeSetup != null && oneTimeSetup.Equals("0");
        }

        public async Task<bool> IsAcapReadyForOneTimeSetupAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            VapixDevice device = new VapixDevice(camera.Address, camera.Port, camera.Credentials);
            
            var requestParameters = new[]
            {
                this.oneTimeSetupParameter
            };

            // The timeout source and the caller's token are linked so that either one ends the
            // polling. Both sources are disposed when the method returns.
            using (var cts = new CancellationTokenSource(this.setupReadyTimeoutProvider.Timeout))
            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, ct))
            {
                // Checked before each poll. If cancellation arrives between polls, the loop exits
                // and the method returns false without throwing.
                while (!linkedCts.IsCancellationRequested)
                {
                    try
                    {
                        if (await this.IsAcapReadyForOneTimeSetupAsync(device, requestParameters, linkedCts.Token))
                        {
                            return true;
                        }
                    }
                    catch (VapixException exception)
                    {
                        // A VAPIX error ends polling at once with false instead of retrying on the
                        // next interval.
                        Log.Warn("Failed to recieve whether one time setup is ready to be configured: {0}. {1}", camera, exception);

                        return false;
                    }
                    catch (OperationCanceledException exception)
                    {
                        // The overall timeout and caller cancellation both end up here, thrown by
                        // the delay or the parameter request, and are reported as false.
                        Log.Warn("Failed to get the one time setup parameter, timeout exceeded or operation canceled when getting parameter from: {0}. {1}", camera, exception);
                        
                        return false;
                    }
                }
            }

            return false;
        }

        private async Task<bool> IsAcapReadyForOneTimeSetupAsync(VapixDevice device, string[] requestParameters, CancellationToken ct)
        {
            // The delay comes before the request, so even the first check waits one polling
            // interval, which is 2 seconds with SetupReadyTimeoutProvider.
            await Task.Delay(this.setupReadyTimeoutProvider.PollingInterval, ct);

            var nameValueCollection = await this.paramClient.GetParametersAsync(device, requestParameters, ct);

            var oneTimeSetup = nameValueCollection[this.oneTimeSetupParameter];

            return oneTimeSetup != null && oneTimeSetup.Equals("0");
        }
    }
}
