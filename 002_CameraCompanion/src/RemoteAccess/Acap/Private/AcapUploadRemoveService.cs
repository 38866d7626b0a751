/*
 * Uploads, starts and removes the Remote Access ACAP on a device, and turns each outcome into an
 * AcapStatus. Both upload paths load the ACAP package as an embedded resource through
 * GetRemoteAccessApplicationStream and hand it to the application client. The resource name comes
 * from the device's AcapCharacteristics. UploadStartAsync then passes control to the start/stop
 * service, while UploadRemotelyAsync only uploads and logs failures at debug level. Device,
 * credential, protocol and file errors are caught and mapped to status values or logs; other
 * exception types propagate to the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Applications;
using Common.FileSystem;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapUploadRemoveService : IAcapUploadRemoveService
    {
        private readonly IApplicationClient applicationClient;
        private readonly IAssemblyResourceLoader assemblyResourceLoader;
        private readonly IAcapStartStopService acapStartStopService;

        public AcapUploadRemoveService(
            IApplicationClient applicationClient,
            IAssemblyResourceLoader assemblyResourceLoader,
            IAcapStartStopService acapStartStopService)
        {
            this.applicationClient = applicationClient;
            this.assemblyResourceLoader = assemblyResourceLoader;
            this.acapStartStopService = acapStartStopService;
        }

        public async Task<AcapStatus> UploadStartAsync(VapixDevice device, AcapCharacteristics characteristics, CancellationToken ct)
        {
            try
            {
                // The using block disposes the resource stream after the upload, even when the
                // upload throws. A missing or unsupported package surfaces here as
                // AcapFileException.
                using (Stream resourceStream = this.GetRemoteAccessApplicationStream(device, characteristics))
                {
                    ApplicationUploadResult result = await this.applicationClient.UploadApplicationAsync(device, resourceStream, ct);

                    // Only a successful upload leads to a start attempt; any other upload result
                    // is reported as Error and the ACAP is not started.
                    if (result == ApplicationUploadResult.Success)
                    {
                        // The start service's status is returned unchanged. Exceptions of the
                        // caught types thrown by StartAsync land in the catch clauses below, so a
                        // lost contact during start still yields NoContact.
                        AcapStatus status = await this.acapStartStopService.StartAsync(device, ct);
                        return status;
                    }

                    return AcapStatus.Error;
                }
            }
            catch (NoContactException exception)
            {
                Log.Warn("Could not contact device. Uploading of the Remote Access ACAP failed: {0}", exception);

                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException exception)
            {
                Log.Warn("Failed to upload the Remote Access ACAP: {0}", exception);

                return AcapStatus.InvalidCredentials;
            }
            catch (VapixProtocolException exception)
            {
                Log.Warn("Failed to upload the Remote Access ACAP: {0}", exception);

                return AcapStatus.Error;
            }
            catch (AcapFileException exception)
            {
                Log.Warn("Remote Access ACAP file not found: {0}, {1}", exception, device);

                return AcapStatus.Error;
            }
        }

        /// <summary>
        /// Uploads without starting and reports nothing to the caller. The upload result is
        /// discarded, and the four caught exception types are logged at debug level and swallowed,
        /// since the log text treats a dropped remote connection during this upload as expected.
        /// </summary>
        public async Task UploadRemotelyAsync(VapixDevice device, AcapCharacteristics characteristics, CancellationToken ct)
        {
            try
            {
                using (Stream resourceStream = this.GetRemoteAccessApplicationStream(device, characteristics))
                {
                    await this.applicationClient.UploadApplicationAsync(device, resourceStream, ct);
                }
            }
            catch (NoContactException exception)
            {
                Log.Debug("Most likely expected exception due to disconnection of the remote connection {0}. {1}", exception, device);
            }
            catch (InvalidCredentialsException exception)
            {
                Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", exception, device);
            }
            catch (VapixProtocolException exception)
            {
                Log.Debug("Failed to upload the Remote Access ACAP: {0}. {1}", exception, device);
            }
            catch (AcapFileException exception)
            {
                Log.Debug("Remote Access ACAP file not found: {0}, {1}", exception, device);
            }
        }

        /// <summary>
        /// Removes the application by the fixed name "RemoteAccess". Success maps to Ok and any
        /// other control result to Error. Contact, credential and protocol exceptions map to
        /// NoContact, InvalidCredentials and Error.
        /// </summary>
        public async Task<AcapStatus> RemoveAsync(VapixDevice device, CancellationToken ct)
        {
            try
            {
                ApplicationControlResult result = await this.applicationClient.RemoveApplicationAsync(device, "RemoteAccess", ct);

                return result == ApplicationControlResult.Success ? AcapStatus.Ok : AcapStatus.Error;
            }
            catch (NoContactException exception)
            {
                Log.Warn("Could not contact device. Removing the Remote Access ACAP failed: {0}", exception);

                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException exception)
            {
                Log.Warn("Failed to remove the Remote Access ACAP: {0}", exception);

                return AcapStatus.InvalidCredentials;
            }
            catch (VapixProtocolException exception)
            {
                Log.Warn("Failed to remove the Remote Access ACAP: {0}", exception);

                return AcapStatus.Error;
            }
        }

        /// <summary>
        /// Opens the package named by characteristics.GetRemoteAccessFileName from the assembly
        /// resources. The returned stream belongs to the caller, which must dispose it.
        /// </summary>
        private Stream GetRemoteAccessApplicationStream(VapixDevice device, AcapCharacteristics characteristics)
        {
            try
            {
                return this.assemblyResourceLoader.GetResourceStreamFromName(characteristics.GetRemoteAccessFileName());
            }
            catch (InvalidOperationException exception)
            {
                Log.Warn("Remote Access ACAP file not found. {0}", exception);
            }
            catch (NotSupportedException exception)
            {
                Log.Warn("Remote access is not supported on this device. {0}, {1}", exception, device);
            }

            // Reached only after one of the two catches above. A missing resource and the
            // not-supported case both become the single AcapFileException that the upload methods
            // catch; other exception types propagate unchanged.
            throw new AcapFileException("Remote Access ACAP file not found");
        }
    }
}
