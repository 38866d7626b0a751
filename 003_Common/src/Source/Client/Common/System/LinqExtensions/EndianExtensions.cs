/*
 * Converts 32-bit integers to and from big-endian (network order) byte arrays, reversing
 * BitConverter's bytes only on little-endian machines.
 */
using System.Linq;

namespace System.Linq
{
    public static class EndianExtensions
    {
        public static byte[] ToNetworkBytes(this Int32 value)
        {
            if (BitConverter.IsLittleEndian)
            {
                var bytes = BitConverter.GetBytes(value);
                Array.Reverse(bytes);
                return bytes;
            }
            return BitConverter.GetBytes(value);
        }

        public static Int32 ToInt32FromNetworkBytes(this byte[] value)
        {
            if (BitConverter.IsLittleEndian)
            {
                // The whole array is reversed before four bytes are read from index 0, so longer
                // input yields its last four bytes.
                return BitConverter.ToInt32(value.Reverse().ToArray(), 0);
            }
            return BitConverter.ToInt32(value, 0);
        }
    }
}
