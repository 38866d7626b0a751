/*
 * Keeps one in-memory copy of the certificate data held in remote storage, and routes every read
 * and write through it. An AsyncLock serializes loading, saving and clearing, so the first read
 * fetches from storage once and later reads reuse the copy. Each save sends a complete data set to
 * the storage service. It then replaces the cached copy with what that call returns, which carries
 * the storage version for the next save. Clearing drops the copy, so the next read fetches again.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.RemoteAccess.Connection;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    [SingleInstance]
    internal class CertificateDataService : ICertificateDataService
    {
        private readonly IRemoteStorageService remoteStorageService;

        /// <summary>
        /// Null means nothing has been loaded yet or the cache was cleared. It is volatile because
        /// GetStoredCertificatesAsync reads it after leaving the lock.
        /// </summary>
        private volatile CertificateData certificateDataCache;
        private readonly AsyncLock certificateDataLock = new AsyncLock();

        public CertificateDataService(IRemoteStorageService remoteStorageService)
        {
            this.remoteStorageService = remoteStorageService;
        }

        public async Task<CertificateData> GetStoredCertificatesAsync(CancellationToken ct)
        {
            Log.Info("Get stored certificates");

            using (await certificateDataLock.LockAsync(ct))
            {
                // Only the first caller after startup or a clear fetches from storage. Callers
                // that were waiting on the lock then find the cache filled.
                if (certificateDataCache == null)
                {
                    Log.Info("Get certificates from remote storage");
                    certificateDataCache = await remoteStorageService.GetStoredCertificatesAsync(ct);
                }
            }

            return certificateDataCache;
        }

        public async Task SaveApplicationCertificateAsync(X509Certificate2 certificate, CancellationToken ct)
        {
            Log.Info("Save application certificate");

            using (await certificateDataLock.LockAsync(ct))
            {
                // With no cached copy, the certificate is saved in a new data set instead of one
                // loaded from storage first.
                if (certificateDataCache == null)
                {
                    certificateDataCache = await SaveNewApplicationCertificateAsync(certificate, ct);
                }
                else
                {
                    certificateDataCache = await UpdateApplicationCertificateAsync(certificate, ct);
                }
            }
        }

        public async Task SaveDeviceCertificateAsync(DeviceSerialNumber serialNumber,
            DeviceCertificate deviceCertificate, CancellationToken ct)
        {
            Log.Info("Save device certificate");

            using (await certificateDataLock.LockAsync(ct))
            {
                if (certificateDataCache == null)
                {
                    certificateDataCache = await SaveNewDeviceCertificateAsync(serialNumber, deviceCertificate, ct);
                }
                else
                {
                    Log.Info("update certificate data");
                    // The cached dictionary is changed in place before the save, adding this
                    // serial or replacing its existing entry.
                    certificateDataCache.DeviceCertificates.AddOrUpdate(serialNumber, deviceCertificate);
                    // The returned data replaces the cache, so the cache holds the version
                    // assigned by this save.
                    certificateDataCache = await remoteStorageService.SaveCertificatesAsync(certificateDataCache, ct);
                }
            }
        }

        public async Task ClearCertificateCacheAsync()
        {
            Log.Info("clear certificate data");

            // CancellationToken.None means clearing waits for any load or save in progress instead
            // of being cancelled.
            using (await certificateDataLock.LockAsync(CancellationToken.None))
            {
                certificateDataCache = null;
            }
        }

        private Task<CertificateData> SaveNewDeviceCertificateAsync(DeviceSerialNumber serialNumber,
            DeviceCertificate deviceCertificate, CancellationToken ct)
        {
            Log.Info("Save new certificate data");
            var certificateData = CreateEmptyCertificateData();
            certificateData.DeviceCertificates.AddOrUpdate(serialNumber, deviceCertificate);
            return remoteStorageService.SaveCertificatesAsync(certificateData, ct);
        }

        private Task<CertificateData> UpdateApplicationCertificateAsync(X509Certificate2 applicationCertificate,
            CancellationToken ct)
        {
            Log.Info("update application certificate");
            // Reuses the cached device certificates and version, replacing only the application
            // certificate, so the save carries the version last seen.
            var certificateData =
                new CertificateData(applicationCertificate, certificateDataCache.DeviceCertificates,
                    certificateDataCache.Version);
            return remoteStorageService.SaveCertificatesAsync(certificateData, ct);
        }

        private Task<CertificateData> SaveNewApplicationCertificateAsync(X509Certificate2 applicationCertificate,
            CancellationToken ct)
        {
            Log.Info("Save new certificate data");
            var certificateData = new CertificateData(applicationCertificate,
                new ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate>(), null);
            return remoteStorageService.SaveCertificatesAsync(certificateData, ct);
        }

        private static CertificateData CreateEmptyCertificateData()
        {
            // Has no application certificate and no version; the caller adds the device
            // certificates.
            return new CertificateData(null,
                new ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate>(), null);
        }
    }
}
