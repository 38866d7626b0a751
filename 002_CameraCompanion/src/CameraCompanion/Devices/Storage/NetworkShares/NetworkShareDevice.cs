/*
 * Holds a description of a storage device found on the network: its name, maker, model and
 * addresses, the share names it exposes, and a flag for whether listing those shares failed. All
 * values come in through the constructor, and only the error flag can be changed afterwards.
 */
using System.Collections.Generic;

namespace CameraCompanion.Devices.Storage.NetworkShares
{
    public class NetworkShareDevice
    {
        public NetworkShareDevice(string name, string manufacturer, string address, string adminPageAddress, string hostAddress, string modelName, bool hasListNetworkSharesError, IEnumerable<string> networkShares)
        {
            Name = name;
            Manufacturer = manufacturer;
            Address = address;
            AdminPageAddress = adminPageAddress;
            HostAddress = hostAddress;
            ModelName = modelName;
            HasListNetworkSharesError = hasListNetworkSharesError;
            NetworkShares = networkShares;
        }
        public string Name { get; private set; }
        public string Manufacturer { get; private set; }
        public string Address { get; private set; }
        public string AdminPageAddress { get; private set; }
        public string HostAddress { get; private set; }
        public string ModelName { get; private set; }
        public bool HasListNetworkSharesError { get; set; }
        /// <summary>
        /// Stored as given: the sequence is not copied or enumerated here.
        /// </summary>
        public IEnumerable<string> NetworkShares { get; private set; }
    }
}
