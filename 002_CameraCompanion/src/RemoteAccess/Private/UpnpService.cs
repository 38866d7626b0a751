/*
 * Reports and changes whether a camera is reached over UPnP. IsUpnpEnabledAsync treats UPnP as on
 * only when both the camera's NS setting and its gateway NAT traversal report enabled.
 * IsCameraUpnpConnectedAsync finds the camera by serial number in the current internet site's
 * camera list. It then compares the camera's address with the external address or host name
 * recorded there. DisableUpnpAsync turns off both camera settings and then synchronizes the
 * current site. Camera and web errors are logged and turned into false, except that a missing
 * current site in the connection check throws.
 */
namespace CameraCompanion.RemoteAccess.Private
{
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using CameraCompanion.Sites;
    using CameraCompanion.Sites.InternetSites;
    using CameraCompanion.SignIn.OAuth;
    using System;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Class for handling Upnp configuration and status.
    /// </summary>
    internal class UpnpService : IUpnpService
    {
        private readonly IGatewayService gatewaywService;
        private readonly ITelvonexNSService telvonexNsService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly ISiteService siteService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IInternetSiteService internetSiteService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpnpService"/> class.
        /// </summary>
        /// <param name="gatewaywService">The gateway service.</param>
        /// <param name="telvonexNsService">The telvonex ns service.</param>
        /// <param name="internetSiteSyncService">The internet site sync service.</param>
        /// <param name="siteService">The site service.</param>
        /// <param name="tokenCredentialsService">The token credentials service.</param>
        /// <param name="internetSiteService">The internet site service.</param>
        public UpnpService(IGatewayService gatewaywService, ITelvonexNSService telvonexNsService, IInternetSiteSyncService internetSiteSyncService, ISiteService siteService, ITokenCredentialsService tokenCredentialsService, IInternetSiteService internetSiteService)
        {
            this.gatewaywService = gatewaywService;
            this.telvonexNsService = telvonexNsService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.siteService = siteService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.internetSiteService = internetSiteService;
        }

        /// <summary>
        /// Gets a value indicating whether the current UPnP is enabled.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>True if the camera has Upnp enabled, otherwise false.</returns>
        public async Task<bool> IsUpnpEnabledAsync(Cameras.Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            try
            {
                // The && short-circuits, so NAT is queried only when the NS setting is enabled.
                // Exceptions other than VapixException, such as cancellation, propagate to the
                // caller.
                if (await this.telvonexNsService.IsTelvonexNSEnabledAsync(camera, ct)
                    && await this.gatewaywService.IsNATEnabledAsync(camera, ct))
                {
                    return true;
                }
            }
            catch (Telvonex.Vapix.VapixException e)
            {
                // A camera that cannot be queried is reported as not enabled rather than as an
                // error.
                Log.Warn("Failed to get whether UPnP is enabled. {0}", e);
            }

            return false;
        }

        /// <summary>
        /// Determines whether the camera is currently connected using Upnp.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns> True if camera is connected using Upnp, otherwise false. </returns>
        public async Task<bool> IsCameraUpnpConnectedAsync(Cameras.Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            // This is null when there is no current site, no credentials, a blank InternetId, or a
            // web error. All of these become a RemoteAccessException here, unlike the false
            // returned by the other methods.
            var site = await this.GetCurrentInternetSiteAsync(ct);
            if (site == null)
            {
                Log.Warn("Could not get the current site.");
                throw new Telvonex.RemoteAccess.RemoteAccessException("Failed to get whether UPnP is running. Could not get the current site.");
            }

            // The first site camera with the same serial number is used.
            var remoteCamera = site.Cameras.FirstOrDefault(c => c.SerialNumber == camera.SerialNumber);
            if (remoteCamera == null)
            {
                Log.Warn("No internet camera found on this site that matches. {0}", camera.SerialNumber);
                return false;
            }

            // Without both a recorded external address and a host name, the camera is reported as
            // not connected. This holds even if only the field needed by the comparison below is
            // missing.
            if (remoteCamera.ExternalAddress == null || remoteCamera.HostName == null)
            {
                return false;
            }

            IPAddress cameraAddress;
            // An address that parses as an IP is compared by value with ExternalAddress. Any other
            // address is compared with HostName using case-sensitive string equality, so
            // "Cam1.local" does not match "cam1.local".
            if (IPAddress.TryParse(camera.Address, out cameraAddress))
            {
                return cameraAddress.Equals(remoteCamera.ExternalAddress);
            }
            else
            {
                return camera.Address.Equals(remoteCamera.HostName);
            }
        }

        /// <summary>
        /// Disables the Universal plug and play (UPnP) on the specified camera until sync.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>True if disabling was successful, otherwise false.</returns>
        public async Task<bool> DisableUpnpAsync(Cameras.Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            try
            {
                Log.Info("Try disable UPnP for. {0}", camera);
                // The steps run in this order and nothing is rolled back. If NAT disabling or the
                // sync throws, the NS setting stays disabled on the camera while the method
                // returns false.
                await this.telvonexNsService.DisableTelvonexNSAsync(camera, ct);
                await this.gatewaywService.DisableNATTraversalAsync(camera, ct);
                // The false argument is passed to the site sync as it stands. A failure here is
                // caught as a TelvonexWebException below.
                await this.internetSiteSyncService.SynchronizeCurrentSiteAsync(false, ct);
                Log.Info("Disabled UPnP successfully. {0}", camera);
                return true;
            }
            catch (Telvonex.Vapix.NoContactException e)
            {
                // The NoContactException and InvalidCredentialsException clauses must come before
                // the VapixException clause, since both are handled as VapixException. An HTTP 500
                // returns false at once with only the message logged. Other contact failures fall
                // through to the shared failure log at the end.
                if (IsInternalServerError(e))
                {
                    Log.Warn("Error when disabling UPnP. camera: {0}, error: {1}", camera, e.Message);
                    return false;
                }
                else
                {
                    Log.Warn("Could not contact camera: {0}, {1}", camera, e);
                }
            }
            catch (Telvonex.Vapix.InvalidCredentialsException e)
            {
                Log.Warn("Invalid credentials: {0}, {1}", camera, e);
            }
            catch (Telvonex.Vapix.VapixException e)
            {
                Log.Warn("Camera error: {0}, {1}", camera, e);
            }
            catch (Telvonex.Web.TelvonexWebException e)
            {
                Log.Warn("Error occurred when synchronizing site with SolmeBex.{0}", e);
            }
            catch (OperationCanceledException)
            {
                Log.Info("Canceled {0}", camera);
            }

            // Every caught path except the HTTP 500 case reaches this log.
            Log.Warn("Failed to disable UPnP. {0}", camera);
            return false;
        }

        private async Task<InternetSite> GetCurrentInternetSiteAsync(CancellationToken ct)
        {
            try
            {
                // Credentials are read before the checks, and null credentials lead to a null site
                // rather than an exception.
                var credentials = this.tokenCredentialsService.GetCredentials();
                Site currentSite = this.siteService.CurrentSite;
                // A blank InternetId means the local site has no internet counterpart to fetch.
                if (currentSite != null && credentials != null && !string.IsNullOrWhiteSpace(currentSite.InternetId))
                {
                    return await this.internetSiteService.GetSiteAsync(currentSite, credentials, ct);
                }
            }
            catch (Telvonex.Web.TelvonexWebException e)
            {
                Log.Warn("Failed to get the internet site for the current site: {0}", e);
            }

            return null;
        }

        /// <summary>
        /// Looks only one level deep. The inner exception must be a WebException whose response is
        /// an HttpWebResponse with status 500; any other shape returns false.
        /// </summary>
        private static bool IsInternalServerError(Telvonex.Vapix.VapixException e)
        {
            if (e.InnerException != null)
            {
                WebException we = e.InnerException as WebException;
                if (we != null)
                {
                    HttpWebResponse webResponse = we.Response as HttpWebResponse;
                    if (webResponse != null)
                    {
                        if (webResponse.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
