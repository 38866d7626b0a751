/*
 * Starts and stops the application named "RemoteAccess" on a device through the injected
 * application client, and turns the outcome into an AcapStatus. Both operations map the same three
 * exceptions the same way: no contact becomes NoContact, bad credentials become
 * InvalidCredentials, and protocol errors become Error. Each of these is logged as a warning.
 * Exceptions of other types are not caught here and reach the caller.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Applications;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapStartStopService : IAcapStartStopService
    {
        private readonly IApplicationClient applicationClient;

        public AcapStartStopService(IApplicationClient applicationClient)
        {
            this.applicationClient = applicationClient;
        }

        public async Task<AcapStatus> StartAsync(VapixDevice device, CancellationToken ct)
        {
            try
            {
                var startResult = await applicationClient.StartApplicationAsync(device, "RemoteAccess", ct);
                // A fresh start maps to Started and an already running application maps to
                // Running; InstallAcapAsync treats both as success. Any other control result
                // becomes Error.
                switch (startResult)
                {
                    case ApplicationControlResult.Success:
                        return AcapStatus.Started;
                    case ApplicationControlResult.ApplicationAlreadyRunning:
                        return AcapStatus.Running;
                    default:
                        return AcapStatus.Error;
                }
            }
            catch (NoContactException e)
            {
                Log.Warn("Could not contact device. Failed to start the Remote Access ACAP: {0}", e);
                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn("Failed to start the Remote Access ACAP: {0}", e);
                return AcapStatus.InvalidCredentials;
            }
            catch (VapixProtocolException e)
            {
                Log.Warn("Failed to start the Remote Access ACAP: {0}", e);
                return AcapStatus.Error;
            }
        }

        public async Task<AcapStatus> StopAsync(VapixDevice device, CancellationToken ct)
        {
            try
            {
                var stopResult = await applicationClient.StopApplicationAsync(device, "RemoteAccess", ct);
                // Only Success maps to Stopped; every other control result, with no special case,
                // maps to Error.
                return stopResult == ApplicationControlResult.Success
                    ? AcapStatus.Stopped
                    : AcapStatus.Error;
            }
            catch (NoContactException e)
            {
                Log.Warn("Could not contact device. Failed to stop the Remote Access ACAP: {0}", e);
                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn("Failed to stop the Remote Access ACAP: {0}", e);
                return AcapStatus.InvalidCredentials;
            }
            catch (VapixProtocolException e)
            {
                Log.Warn("Failed to stop the Remote Access ACAP: {0}", e);
                return AcapStatus.Error;
            }
        }
    }
}
