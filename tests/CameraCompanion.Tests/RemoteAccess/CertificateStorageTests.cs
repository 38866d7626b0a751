/*
 * Each test gets a fresh WebServices instance, because xUnit builds a new class instance per test
 * and disposes it afterwards. Every program made by SignedInAsync points at that instance's host,
 * so separate programs act as separate installations sharing one account's stored certificates.
 * The tests trace the stored Version, which each accepted save is expected to raise by one. A save
 * made from an older copy is expected to be merged into what is stored rather than written as it
 * is. Further cases cover missing or refused credentials and the read copy being dropped on
 * sign-out and log-out.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.LogIn;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SignIn;
using CameraCompanion.SignIn.OAuth;
using CameraCompanion.Tests.SignIn;
using Telvonex.RemoteAccess.Connection;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using Xunit;

namespace CameraCompanion.Tests.RemoteAccess
{
    /// <summary>
    /// The certificates of remote access kept in the signed-in account's remote storage (the web services' folder), read
    /// and saved through the program's certificate data service, and forgotten on signing and logging out.
    /// </summary>
    public sealed class CertificateStorageTests : IDisposable
    {
        /// <summary>
        /// Two distinct serial numbers used only as keys of the stored device certificates, so a
        /// test can tell whose fingerprint survived a merge.
        /// </summary>
        private static readonly DeviceSerialNumber Entrance = new DeviceSerialNumber("ACCC8E000001");
        private static readonly DeviceSerialNumber Yard = new DeviceSerialNumber("ACCC8E000002");

        private readonly WebServices webServices = new WebServices();

        public void Dispose()
        {
            webServices.Dispose();
        }

        [Fact]
        public async Task CertificatesSavedByOneInstallationAreReadByAnotherOfTheSameAccount()
        {
            // The certificate and both programs are disposed when the block ends, the programs in
            // reverse order of creation.
            using (var certificate = NewApplicationCertificate())
            using (var first = await SignedInAsync(WebServices.Email, WebServices.Password))
            using (var second = await SignedInAsync(WebServices.Email, WebServices.Password))
            {
                var saving = first.Resolve<ICertificateDataService>();
                // The application certificate save makes the stored version 1 and the device
                // certificate save makes it 2, the number the last assertion expects.
                await saving.SaveApplicationCertificateAsync(certificate, CancellationToken.None);
                await saving.SaveDeviceCertificateAsync(Entrance, new DeviceCertificate("8F:21:AA:03"), CancellationToken.None);

                // The second program has read nothing before this call, so what it gets can only
                // come from the web services.
                var stored = await second.Resolve<ICertificateDataService>().GetStoredCertificatesAsync(CancellationToken.None);

                Assert.Equal(certificate.Thumbprint, stored.ApplicationCertificate.Thumbprint);
                // The stored data must carry the private key, not only the public certificate.
                Assert.True(stored.ApplicationCertificate.HasPrivateKey);
                // Assert.Single with a predicate fails unless exactly one entry has the Entrance
                // key, and it returns that entry for the fingerprint check.
                Assert.Equal("8F:21:AA:03", Assert.Single(stored.DeviceCertificates, c => c.Key == Entrance).Value.Fingerprint);
                Assert.Equal(2, stored.Version);
            }
        }

        [Fact]
        public async Task ASaveOnAnOldVersionIsRefusedAndItsDeviceCertificatesAreMergedIntoTheStoredOnes()
        {
            using (var certificate = NewApplicationCertificate())
            using (var first = await SignedInAsync(WebServices.Email, WebServices.Password))
            using (var second = await SignedInAsync(WebServices.Email, WebServices.Password))
            {
                var firstData = first.Resolve<ICertificateDataService>();
                await firstData.SaveApplicationCertificateAsync(certificate, CancellationToken.None);
                var secondData = second.Resolve<ICertificateDataService>();
                // This read is what leaves the second program holding version 1, so its later save
                // is made from an old copy.
                await secondData.GetStoredCertificatesAsync(CancellationToken.None);

                // The first saves version 2; the second still holds version 1.
                await firstData.SaveDeviceCertificateAsync(Entrance, new DeviceCertificate("8F:21:AA:03"), CancellationToken.None);
                // This save is based on version 1 while version 2 is stored. The test expects it
                // to be refused and its Yard entry merged with the stored Entrance entry, giving
                // version 3 with both.
                await secondData.SaveDeviceCertificateAsync(Yard, new DeviceCertificate("17:C4:5E:90"), CancellationToken.None);

                // A fresh program with no earlier read shows exactly what the web services now
                // store.
                using (var third = await SignedInAsync(WebServices.Email, WebServices.Password))
                {
                    var stored = await third.Resolve<ICertificateDataService>().GetStoredCertificatesAsync(CancellationToken.None);
                    Assert.Equal(certificate.Thumbprint, stored.ApplicationCertificate.Thumbprint);
                    Assert.Equal("8F:21:AA:03", stored.DeviceCertificates[Entrance].Fingerprint);
                    Assert.Equal("17:C4:5E:90", stored.DeviceCertificates[Yard].Fingerprint);
                    Assert.Equal(3, stored.Version);
                }
            }
        }

        [Fact]
        public async Task ANewApplicationCertificateSavedOnAnOldVersionIsKeptWhereTheStoredDataHoldsNone()
        {
            using (var certificate = NewApplicationCertificate())
            using (var first = await SignedInAsync(WebServices.Email, WebServices.Password))
            using (var second = await SignedInAsync(WebServices.Email, WebServices.Password))
            {
                var secondData = second.Resolve<ICertificateDataService>();
                // Read while nothing is stored, so the second program's copy has no version at
                // all.
                await secondData.GetStoredCertificatesAsync(CancellationToken.None);

                // The first saves version 1, with a device certificate only; the second still holds nothing stored.
                await first.Resolve<ICertificateDataService>().SaveDeviceCertificateAsync(Entrance, new DeviceCertificate("8F:21:AA:03"), CancellationToken.None);
                // Based on no stored data while version 1 is stored. The stored data has no
                // application certificate, so the merge is expected to keep the new one along with
                // the stored Entrance entry, reaching version 2.
                await secondData.SaveApplicationCertificateAsync(certificate, CancellationToken.None);

                using (var third = await SignedInAsync(WebServices.Email, WebServices.Password))
                {
                    var stored = await third.Resolve<ICertificateDataService>().GetStoredCertificatesAsync(CancellationToken.None);
                    // The null-conditional turns a missing application certificate into a failed
                    // comparison against null rather than a NullReferenceException.
                    Assert.Equal(certificate.Thumbprint, stored.ApplicationCertificate?.Thumbprint);
                    Assert.Equal("8F:21:AA:03", stored.DeviceCertificates[Entrance].Fingerprint);
                    Assert.Equal(2, stored.Version);
                }
            }
        }

        [Fact]
        public async Task CertificatesAreNeitherReadNorSavedWithoutValidCredentials()
        {
            // A program that is never signed in, pointed at the same host.
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                var data = program.Resolve<ICertificateDataService>();

                // Not signed in.
                await Assert.ThrowsAsync<MissingCredentialsException>(() => data.GetStoredCertificatesAsync(CancellationToken.None));
                // Both reading and saving fail with a bare MissingCredentialsException, not
                // wrapped in CertificateException as in the refused-credentials case below.
                await Assert.ThrowsAsync<MissingCredentialsException>(() =>
                    data.SaveDeviceCertificateAsync(Entrance, new DeviceCertificate("8F:21:AA:03"), CancellationToken.None));

                // Token credentials the web services refuse.
                var client = program.Resolve<IClientCredentialsService>().GetClientCredentials();
                // The client credentials are the program's own; the token and secret are ones the
                // web services never issued.
                program.Resolve<ITokenCredentialsService>().StoreCredentials(new TokenCredentials("unknown", "secret", client));
                // With credentials present, the failure comes back from the web services and is
                // expected as a CertificateException wrapping InvalidCredentialsWebException, for
                // reads and saves alike.
                var reading = await Assert.ThrowsAsync<CertificateException>(() => data.GetStoredCertificatesAsync(CancellationToken.None));
                Assert.IsType<InvalidCredentialsWebException>(reading.InnerException);
                var saving = await Assert.ThrowsAsync<CertificateException>(() =>
                    data.SaveDeviceCertificateAsync(Entrance, new DeviceCertificate("8F:21:AA:03"), CancellationToken.None));
                Assert.IsType<InvalidCredentialsWebException>(saving.InnerException);
            }
        }

        [Fact]
        public async Task SignOutForgetsTheCertificatesReadSoTheNextAccountReadsItsOwn()
        {
            // A second account is added to the web services' folder before anything signs in, so
            // the same program can switch to it.
            new WebServicesFolder(webServices.Folder).AddAccount("bo@example.com", "bo-secret", "Bo", "Lind");
            using (var program = await SignedInAsync(WebServices.Email, WebServices.Password))
            {
                var data = program.Resolve<ICertificateDataService>();
                await data.SaveDeviceCertificateAsync(Entrance, new DeviceCertificate("8F:21:AA:03"), CancellationToken.None);
                var signOut = program.Resolve<ISignOutService>();
                // A no-op, so signing out has no page to show during the test.
                signOut.ShowSignInPageAction = () => { };

                signOut.SignOut();
                // The same program and the data service resolved before the sign-out are reused,
                // so nothing the service read for the first account may carry over to the second.
                await program.SignInAsync("bo@example.com", "bo-secret");

                var stored = await data.GetStoredCertificatesAsync(CancellationToken.None);
                Assert.Empty(stored.DeviceCertificates);
                // A null Version is what an account with nothing stored reads back.
                Assert.Null(stored.Version);
            }
        }

        [Fact]
        public async Task LogOutForgetsTheCertificatesReadSoTheNextLogInReadsWhatAnotherInstallationSaved()
        {
            using (var first = await SignedInAsync(WebServices.Email, WebServices.Password))
            using (var second = await SignedInAsync(WebServices.Email, WebServices.Password))
            {
                var data = first.Resolve<ICertificateDataService>();
                // The first program reads, and so holds a copy, before the second saves the Yard
                // certificate.
                await data.GetStoredCertificatesAsync(CancellationToken.None);
                await second.Resolve<ICertificateDataService>().SaveDeviceCertificateAsync(Yard, new DeviceCertificate("17:C4:5E:90"), CancellationToken.None);

                // After log-out the next read must go back to the web services, which is why the
                // Yard fingerprint saved by the other program is expected.
                first.Resolve<ILogOutService>().LogOut();

                var stored = await data.GetStoredCertificatesAsync(CancellationToken.None);
                Assert.Equal("17:C4:5E:90", stored.DeviceCertificates[Yard].Fingerprint);
            }
        }

        /// <summary>
        /// Each call makes a separate program against this test's host; the caller owns it and
        /// disposes it.
        /// </summary>
        private async Task<WebServicesProgram> SignedInAsync(string email, string password)
        {
            var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices));
            await program.SignInAsync(email, password);
            return program;
        }

        /// <summary>
        /// A self-signed 2048-bit RSA certificate with its private key attached, which the
        /// HasPrivateKey assertion relies on. Its start date is one day back, so it is already
        /// valid when created, and it lasts a year.
        /// </summary>
        private static X509Certificate2 NewApplicationCertificate()
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=Telvonex", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            }
        }
    }
}
