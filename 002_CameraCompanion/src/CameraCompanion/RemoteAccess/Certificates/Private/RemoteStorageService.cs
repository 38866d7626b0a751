/*
 * Reads and writes certificate data in remote storage through the platform storage service. It
 * converts between CertificateData and the stored form, and requires token credentials for every
 * call. Saves rely on the stored version to detect conflicts. When the storage reports stale data,
 * the local data is merged into a fresh remote copy and the save is retried. Retries continue
 * until a save succeeds, a web error occurs, or the caller's token or the upload timeout cancels
 * them. Web errors become CertificateException, while missing credentials propagate unchanged.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Web;
using Telvonex.Web.Data;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SignIn.OAuth;

namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    internal class RemoteStorageService : IRemoteStorageService
    {
        private readonly ICertificateDataConverter dataConverter;
        /// <summary>
        /// This is the platform storage interface, which is distinct from the interface this class
        /// implements despite the shared name.
        /// </summary>
        private readonly Telvonex.Web.Data.IRemoteStorageService remoteStorageService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IRemoteStorageDataUploadTimeoutProvider remoteStorageDataUploadTimeoutProvider;

        public RemoteStorageService(ICertificateDataConverter dataConverter, Telvonex.Web.Data.IRemoteStorageService remoteStorageService, ITokenCredentialsService tokenCredentialsService,
            IRemoteStorageDataUploadTimeoutProvider remoteStorageDataUploadTimeoutProvider)
        {
            this.dataConverter = dataConverter;
            this.remoteStorageService = remoteStorageService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.remoteStorageDataUploadTimeoutProvider = remoteStorageDataUploadTimeoutProvider;
        }

        public async Task<CertificateData> GetStoredCertificatesAsync(CancellationToken ct)
        {
            return await GetCertificateDataAsync(ct);
        }

        public async Task<CertificateData> SaveCertificatesAsync(CertificateData certificateData, CancellationToken ct)
        {
            Parameter.RequiresNotNull(certificateData);
            Log.Info("Store certificate data in remote storage.");

            // One timeout covers all attempts and merges together. With a 20-second timeout,
            // retries stop 20 seconds after the first attempt starts.
            using (var cts = new CancellationTokenSource(remoteStorageDataUploadTimeoutProvider.Timeout))
            {
                // Cancels when either the timeout fires or the caller's token is cancelled.
                using (var linkedCt = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, ct))
                {
                    try
                    {
                        var certificateDatatoSave = certificateData;
                        // The loop ends by returning, by an exception escaping, or when
                        // cancellation is seen between attempts.
                        while (!linkedCt.IsCancellationRequested)
                        {
                            try
                            {
                                return await SaveCertificateDataAsync(certificateDatatoSave, linkedCt.Token);
                            }
                            catch (StaleDataException e)
                            {
                                // A version conflict is not fatal: control falls through to the
                                // merge, and the loop tries again.
                                Log.Info("Remote storage data identification conflict.", e);
                            }
                            catch (TelvonexWebException e)
                            {
                                Log.Warn("Could not save certificates to internet storage.", e);
                                // Other web failures are not retried.
                                throw new CertificateException("Could not save certificates to internet storage.", e);
                            }
                            
                            // The merged data carries the remote copy's current version, so the
                            // next attempt is made against that version.
                            var upDatedCertificateData = await MergeDeviceCertificatesAsync(certificateDatatoSave, linkedCt.Token);
                            certificateDatatoSave = upDatedCertificateData;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Caller cancellation is rethrown unchanged. Otherwise the cancellation
                        // came from the timeout and is reported as a CertificateException.
                        if (ct.IsCancellationRequested)
                        {
                            throw;
                        }
                        throw new CertificateException("Could not save certificate data. Request timed out.");
                    }
                }
            }

            // Reached when cancellation is noticed at the loop check rather than through a thrown
            // exception.
            throw new CertificateException("Could not save certificate data");
        }

        private async Task<CertificateData> MergeDeviceCertificatesAsync(CertificateData localCertificateData,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(localCertificateData);
            CertificateData remoteCertificateData;
            try
            {
                remoteCertificateData = await GetCertificateDataAsync(ct);
            }
            catch (MissingCredentialsException e)
            {
                Log.Warn("Could not merge certificates. {0}", e);

                // Rethrown unchanged after logging, which ends the save loop.
                throw;
            }

            foreach (var deviceCert in localCertificateData.DeviceCertificates)
            {
                // Local entries override remote entries with the same serial, and remote-only
                // entries stay. For example, remote {A:x, B:y} and local {B:z, C:w} give {A:x,
                // B:z, C:w}.
                remoteCertificateData.DeviceCertificates.AddOrUpdate(deviceCert.Key, deviceCert.Value);
            }

            // A remote application certificate wins, and the local one is used only when the
            // remote data has none. The remote version is always kept.
            return new CertificateData(remoteCertificateData.ApplicationCertificate ?? localCertificateData.ApplicationCertificate,
                remoteCertificateData.DeviceCertificates, remoteCertificateData.Version);
        }

        private async Task<CertificateData> GetCertificateDataAsync(CancellationToken ct)
        {
            try
            {
                // Checked before any network call. This exception is not caught by the handler
                // below, which converts only web errors.
                if (!tokenCredentialsService.HasCredentials)
                {
                    throw new MissingCredentialsException("Credentials could not be found");
                }
                var remoteData = await remoteStorageService.GetDataAsync(tokenCredentialsService.GetCredentials(), ct);

                return dataConverter.ConvertToCertificateData(remoteData);
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("Could not get certificates from internet storage. {0}", e);
                throw new CertificateException("Could not get certificates from internet storage.", e);
            }
        }

        private async Task<CertificateData> SaveCertificateDataAsync(
            CertificateData certificateData, CancellationToken ct)
        {
            // Conversion happens before the credential check, so conversion errors surface first.
            var remoteData = dataConverter.ConvertToRemoteData(certificateData);

            if (!tokenCredentialsService.HasCredentials)
            {
                Log.Warn("Credentials could not be found");
                throw new MissingCredentialsException("Credentials could not be found");
            }
            var storageVersion = await remoteStorageService.SaveDataAsync(remoteData,
                tokenCredentialsService.GetCredentials(), ct);
           
            // Returns the same certificates that were given, paired with the version the storage
            // returned for this write.
            return new CertificateData(certificateData.ApplicationCertificate, certificateData.DeviceCertificates, storageVersion);
        }
    }
}
