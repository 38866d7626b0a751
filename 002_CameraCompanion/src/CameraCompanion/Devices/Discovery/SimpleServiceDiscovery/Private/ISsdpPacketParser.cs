/*
 * Turns the bytes of a UDP search response into an SSDP packet.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    internal interface ISsdpPacketParser
    {
        SsdpPacket ParseSearchResponsePacket(byte[] udpPacket);
    }
}
