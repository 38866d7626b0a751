/*
 * An exception for SSDP failures; its only constructor needs both a message and an inner
 * exception.
 */
using System;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery
{
    public class SsdpException : Exception
    {
        public SsdpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
