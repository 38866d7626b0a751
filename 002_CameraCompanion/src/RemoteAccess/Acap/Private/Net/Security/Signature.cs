/*
 * Wraps the hash bytes taken from an ACAP response; the sequence is stored as passed in.
 */
using System.Collections.Generic;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    internal class Signature
    {
        public Signature(IEnumerable<byte> hash)
        {
            Hash = hash;
        }

        public IEnumerable<byte> Hash { get; private set; }
    }
}
