/*
 * Describes one graphics card by adapter number and name. It tells the card's maker by matching
 * either the stored device id or the start of the name.
 */
using System;

namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards
{
    /// <summary>
    /// A graphics card of this computer that can decode video, by its adapter number and name.
    /// </summary>
    internal class GraphicsCard
    {
        private const string IntelVendorId = "VEN_8086";
        private const string NvidiaVendorId = "VEN_10DE";
        private const string AtiVendorId = "VEN_1002";

        private readonly string vendorId;

        public GraphicsCard(uint adapterId, string name, string deviceId)
        {
            AdapterId = adapterId;
            // Nulls become empty strings, so the vendor checks below never meet null.
            Name = name ?? string.Empty;
            vendorId = deviceId ?? string.Empty;
        }

        public uint AdapterId { get; private set; }

        public string Name { get; private set; }

        public bool IsIntel()
        {
            return IsVendor(IntelVendorId, "Intel");
        }

        public bool IsNvidia()
        {
            return IsVendor(NvidiaVendorId, "NVIDIA");
        }

        public bool IsAti()
        {
            return IsVendor(AtiVendorId, "ATI") || IsVendor(AtiVendorId, "AMD");
        }

        public override string ToString()
        {
            return string.Format("{0} (adapter {1})", Name, AdapterId);
        }

        /// <summary>
        /// True when the vendor string occurs anywhere in the device id, or when the name begins
        /// with the given text, both ignoring case. For example, a card named NVIDIA GeForce with
        /// an empty device id still counts as NVIDIA.
        /// </summary>
        private bool IsVendor(string vendor, string nameStart)
        {
            return vendorId.IndexOf(vendor, StringComparison.OrdinalIgnoreCase) >= 0 ||
                   Name.StartsWith(nameStart, StringComparison.OrdinalIgnoreCase);
        }
    }
}
