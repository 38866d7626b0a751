/*
 * Converts both ways between the flat named values of remote storage and CertificateData, so the
 * output of one method is the input of the other. On reading, any key that is neither the
 * application name nor starts with the device prefix is skipped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Telvonex.RemoteAccess.Connection;
using Telvonex.Web.Data;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    /// <summary>
    /// Converts the certificates of remote access to the named values of the remote storage and back: the application
    /// certificate with its private key (PKCS #12, in Base64) and each device's certificate fingerprint named by the device's
    /// serial number. The storage version is kept as it is.
    /// </summary>
    internal class CertificateDataConverter : ICertificateDataConverter
    {
        private const string ApplicationCertificateName = "ApplicationCertificate";
        private const string DeviceCertificatePrefix = "DeviceCertificate.";

        public CertificateData ConvertToCertificateData(RemoteData certificatesData)
        {
            X509Certificate2 applicationCertificate = null;
            var deviceCertificates = new ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate>();

            foreach (var value in certificatesData.Values)
            {
                if (value.Key == ApplicationCertificateName)
                {
                    // Loaded with no password and as exportable, because ConvertToRemoteData
                    // exports it again together with its private key.
                    applicationCertificate = X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(value.Value), null, X509KeyStorageFlags.Exportable);
                }
                else if (value.Key.StartsWith(DeviceCertificatePrefix, StringComparison.Ordinal))
                {
                    // For example, the key DeviceCertificate.ABC123 gives the serial number
                    // ABC123. The prefix match is ordinal, so the case must agree.
                    var serialNumber = new DeviceSerialNumber(value.Key.Substring(DeviceCertificatePrefix.Length));
                    deviceCertificates.AddOrUpdate(serialNumber, new DeviceCertificate(value.Value));
                }
            }

            return new CertificateData(applicationCertificate, deviceCertificates, certificatesData.Version);
        }

        public RemoteData ConvertToRemoteData(CertificateData certificateData)
        {
            var values = new Dictionary<string, string>();

            if (certificateData.ApplicationCertificate != null)
            {
                // This key is left out when there is no application certificate, so reading the
                // values back gives null again.
                values[ApplicationCertificateName] = Convert.ToBase64String(certificateData.ApplicationCertificate.Export(X509ContentType.Pkcs12));
            }

            foreach (var deviceCertificate in certificateData.DeviceCertificates)
            {
                // The key is built from the serial number's string form. Reading it back finds the
                // device only if that form is the text its constructor takes.
                values[DeviceCertificatePrefix + deviceCertificate.Key] = deviceCertificate.Value.Fingerprint;
            }

            // The version is passed through as it was read; it is neither raised nor checked here.
            return new RemoteData(values, certificateData.Version);
        }
    }
}
