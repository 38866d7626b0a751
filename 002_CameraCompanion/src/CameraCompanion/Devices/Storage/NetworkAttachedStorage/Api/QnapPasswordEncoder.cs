/*
 * Encodes a password as standard Base64 over the low 8 bits of each character, turning every three
 * characters into four symbols, for the password parameters of request URIs. An empty password
 * gives an empty string.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    internal static class QnapPasswordEncoder
    {
        private const string EzEncodeChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

        public static string EncodePassword(string password)
        {
            var i = password.Length;
            var index = 0;
            var result = "";

            // that loop encodes in 3-byte chunks
            while (index < i)
            {
                // read first byte
                var c1 = (byte)(password[index++] & 0xff);
                // Only one character was left: its top 6 bits and its low 2 bits, padded to 6,
                // form two symbols, then "==". For "a" (97), 97>>2 = 24 gives 'Y' and (97&3)<<4 =
                // 16 gives 'Q', so the result is "YQ==".
                if (index == i)
                {
                    // last byte remaining
                    result += EzEncodeChars[c1 >> 2];
                    result += EzEncodeChars[(c1 & 0x3) << 4];
                    result += "==";
                    break;
                }

                // read second byte
                var c2 = (byte)password[index++];
                // Two characters were left: their 16 bits fill three symbols, the last padded with
                // two zero bits, then one "=".
                if (index == i)
                {
                    // two bytes remaining
                    result += EzEncodeChars[c1 >> 2];
                    result += EzEncodeChars[((c1 & 0x3) << 4) | ((c2 & 0xf0) >> 4)];
                    result += EzEncodeChars[(c2 & 0xf) << 2];
                    result += "=";
                    break;
                }

                // read third byte
                var c3 = (byte)password[index++];

                // three full bytes remaining
                result += EzEncodeChars[c1 >> 2];
                // A full group of 24 bits splits into four 6-bit indexes into the alphabet.
                result += EzEncodeChars[((c1 & 0x3) << 4) | ((c2 & 0xf0) >> 4)];
                result += EzEncodeChars[((c2 & 0xf) << 2) | ((c3 & 0xc0) >> 6)];
                result += EzEncodeChars[c3 & 0x3f];
            }

            return result;
        }
    }
}
