/*
 * A listening socket: start it, then read its bound local endpoint.
 */
using System.Net;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal interface IServerSocket
    {
        IPEndPoint GetLocalEndPoint();
        void Start();
    }
}
