/*
 * Converts certificate data to and from its RemoteData form.
 */
namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    using Telvonex.Web.Data;

    internal interface ICertificateDataConverter
    {
        CertificateData ConvertToCertificateData(RemoteData certificatesData);

        RemoteData ConvertToRemoteData(CertificateData certificateData);
    }
}
