/*
 * Converts a megabyte quota to gigabytes, rounding up.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    internal class Convert
    {
        public static int MbToGb(int quotaMB)
        {
            if (quotaMB <= 0)
            {
                // Zero or negative values, such as -1, pass through unchanged.
                return quotaMB;
            }

            // For example, 1500 MB is about 1.46 GB, which rounds up to 2.
            return (int)System.Math.Ceiling(quotaMB / 1024.0);
        }
    }
}
