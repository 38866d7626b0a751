namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;
    using Telvonex.Web.Cryptography;

    /// <summary>
    /// The certificate that the application shows the cameras' Remote Access ACAPs and the remote access service: the one kept
    /// in the user's internet storage, or, when none is kept yet, a new one (a new key, issued to the distinguished name of
    /// remote access), which is kept there for the next time.
    /// </summary>
    internal class ApplicationCertificateService : IApplicationCertificateService
    {
        private static readonly TimeSpan ValidFor = TimeSpan.FromDays(10 * 365);

        private readonly ICertificateDataService certificateDataService;
        private readonly IDistinguishedNameProvider distinguishedNameProvider;
        private readonly AsyncLock createLock = new AsyncLock();

        public ApplicationCertificateService(ICertificateDataService certificateDataService, IDistinguishedNameProvider distinguishedNameProvider)
        {
            this.certificateDataService = certificateDataService;
            this.distinguishedNameProvider = distinguishedNameProvider;
        }

        public async Task<X509Certificate2> GetApplicationCertificateAsync(CancellationToken ct)
        {
            using (await createLock.LockAsync(ct))
            {
                var stored = await certificateDataService.GetStoredCertificatesAsync(ct);
                if (stored != null && stored.ApplicationCertificate != null)
                {
                    return stored.ApplicationCertificate;
                }

                Log.Info("No application certificate is stored, creating one");
                var certificate = CreateCertificate();
                await certificateDataService.SaveApplicationCertificateAsync(certificate, ct);
                return certificate;
            }
        }

        private X509Certificate2 CreateCertificate()
        {
            try
            {
                using (var key = RSA.Create(2048))
                {
                    var request = new CertificateRequest(distinguishedNameProvider.GetDistinguishedName(), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
                    var now = DateTimeOffset.UtcNow;
                    using (var created = request.CreateSelfSigned(now.AddDays(-1), now.Add(ValidFor)))
                    {
                        // Through PKCS#12, so that the key stays with the certificate where it is used and stored.
                        return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pkcs12), null, X509KeyStorageFlags.Exportable);
                    }
                }
            }
            catch (CryptographicException e)
            {
                throw new CertificateException("Could not create the application certificate", e);
            }
        }
    }
}
