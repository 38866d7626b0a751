// Stand-in for the maker's library Telvonex.RemoteAccess.Signing: the SHA-1 hash of the text's UTF-8 bytes, in lower-case
// hexadecimal (40 characters, short enough for one label of a DNS name).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Telvonex.RemoteAccess.Signing
{
    public class HashCalculator : IHashCalculator
    {
        public string ComputeHash(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
