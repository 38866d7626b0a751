/*
 * Builds the SRV query Request for a host name, synchronously.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal interface IRequestBuilder
    {
        Request GetSrvRequest(string hostName);
    }
}
