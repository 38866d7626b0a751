/*
 * Works out the state of the Remote Access application on a camera and reports it as an
 * AcapStatus. GetStatusAsync first asks the characteristics lookup whether the camera supports the
 * application. If it does, it reads an ApplicationStatus, either from the V2 application list or,
 * on cameras without that list, from the start/stop service. That status is then mapped to an
 * AcapStatus, and a running application is also checked against the one-time setup service.
 * Contact, credential and VAPIX failures become status values instead of exceptions.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Applications;
using CameraCompanion.Cameras;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapStatusService : IAcapStatusService
    {
        private readonly IApplicationClient applicationClient;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IOnetimeSetupStatusService onetimeSetupStatusService;
        private readonly IAcapStartStopService acapStartStopService;

		public AcapStatusService(IApplicationClient applicationClient, IAcapCharacteristicsLookup acapCharacteristicsLookup, IOnetimeSetupStatusService onetimeSetupStatusService, IAcapStartStopService acapStartStopService)
        {
            this.applicationClient = applicationClient;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.onetimeSetupStatusService = onetimeSetupStatusService;
            this.acapStartStopService = acapStartStopService;
        }

        public async Task<AcapStatus> GetStatusAsync(Camera camera, CancellationToken ct)
        {
            try
            {
                AcapCharacteristics characteristics = await acapCharacteristicsLookup.GetAcapCharacteristicsAsync(camera, ct);

                if (!characteristics.SupportsRemoteAccessAcap)
                {
                    Log.Debug("Remote Access ACAP not supported for {0}", camera);
                    return AcapStatus.NotSupported;
                }

                // Reading the raw status and mapping it are separate steps, so both ways of
                // reading the status share one mapping.
                ApplicationStatus applicationStatus = await GetApplicationStatusAsync(camera, characteristics, ct);
                AcapStatus acapStatus = await ToAcapStatusAsync(camera, applicationStatus, ct);

                Log.Debug("Remote Access ACAP status {0} for {1}", acapStatus, camera);
                return acapStatus;
            }
            catch (NoContactException e)
            {
                Log.Warn("Could not contact camera {0}. {1}", camera, e);
                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn("Wrong username or password for {0}. {1}", camera, e);
                return AcapStatus.InvalidCredentials;
            }
            catch (VapixException e)
            {
                Log.Warn("Camera error for {0}. {1}", camera, e);
                return AcapStatus.Error;
            }
        }

        private async Task<ApplicationStatus> GetApplicationStatusAsync(Camera camera, AcapCharacteristics characteristics, CancellationToken ct)
        {
            // The characteristics decide the probe. Cameras that can list V2 applications are
            // queried read-only, and others go through the start/stop service.
            if (characteristics.CanListV2Applications)
            {
                ApplicationStatus applicationStatusV2 = await ListV2ApplicationStatusAsync(camera, ct);
                return applicationStatusV2;
            }

            ApplicationStatus applicationStatus = await GetApplicationStatusForOlderEmbeddedVersionsAsync(camera.ToVapixDevice(), ct);
            return applicationStatus;
        }

        private async Task<ApplicationStatus> ListV2ApplicationStatusAsync(Camera camera, CancellationToken ct)
        {
            try
            {
                System.Collections.Generic.IEnumerable<CameraApplicationV2> apps = await applicationClient.ListInstalledApplicationsV2Async(camera.ToVapixDevice(), ct);
                // The name match is exact and case-sensitive. If no entry matches, the result is
                // NotInstalled; if several do, the first wins.
                CameraApplicationV2 remoteAccessApp = apps.FirstOrDefault(acap => acap.Name == "RemoteAccess");
                if (remoteAccessApp != null)
                    return remoteAccessApp.Status;
                return ApplicationStatus.NotInstalled;
            }
            catch (VapixException e)
            {
                Log.Warn("Unable to list applications on {0}: {1}", camera, e);
                return ApplicationStatus.NotInstalled;
            }
        }

        private async Task<ApplicationStatus> GetApplicationStatusForOlderEmbeddedVersionsAsync(VapixDevice device, CancellationToken ct)
        {
            // StartAsync's result serves as the status probe. When it reports Stopped, StopAsync
            // runs before Stopped is returned; any result other than Running or Stopped maps to
            // NotInstalled.
            AcapStatus acapStatus = await acapStartStopService.StartAsync(device, ct);
            switch (acapStatus)
            {
                case AcapStatus.Running:
                    return ApplicationStatus.Running;
                case AcapStatus.Stopped:
                    await acapStartStopService.StopAsync(device, ct);
                    return ApplicationStatus.Stopped;
                default:
                    return ApplicationStatus.NotInstalled;
            }
        }

        private async Task<AcapStatus> ToAcapStatusAsync(Camera camera, ApplicationStatus applicationStatus, CancellationToken ct)
        {
            switch (applicationStatus)
            {
                case ApplicationStatus.Running:
                    // A running application is reported as WaitingToBeConfigured while its
                    // one-time setup is still pending, so Running means running and set up.
                    bool appIsWaitingToBeConfigured = await onetimeSetupStatusService.IsAcapWaitingToBeConfiguredAsync(camera, ct);
                    return appIsWaitingToBeConfigured ? AcapStatus.WaitingToBeConfigured : AcapStatus.Running;
                case ApplicationStatus.NotInstalled:
                    return AcapStatus.NotInstalled;
                // Licensed has no AcapStatus of its own and is reported the same as Stopped.
                case ApplicationStatus.Licensed:
                case ApplicationStatus.Stopped:
                    return AcapStatus.Stopped;
                default:
                    throw Asserter.FailException("Unknown status: {0}", applicationStatus);
            }
        }
    }
}
