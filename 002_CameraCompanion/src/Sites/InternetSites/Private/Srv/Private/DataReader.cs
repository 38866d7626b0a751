using System.Text;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    /// <summary>
    /// Extracts data from DNS records including correct endian conversion
    /// </summary>
    internal class DataReader
    {
        /// <summary>
        /// Single forward cursor. Every read advances the position, so callers must read fields in
        /// wire order.
        /// </summary>
        private readonly byte[] data;
        private int position;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataReader(byte[] data)
        {
            this.data = data;
            position = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DataReader(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }

        /// <summary>
        /// Read converts two positions in the stream to the corresponding UInt16
        /// </summary>
        public ushort ReadUInt16()
        {
            // Big-endian: C# evaluates the left ReadByte first, so the first byte is the high one.
            // For example, 0x01 then 0xBB gives 443.
            return (ushort)(ReadByte() << 8 | ReadByte());
        }

        /// <summary>
        /// Read converts successive locations of a stream to AS, an UInt32
        /// </summary>
        public uint ReadUInt32()
        {
            // Casting to uint before the shift keeps the high word from overflowing int. For
            // example, 0x0001 then 0x0000 gives 65536.
            return (uint)ReadUInt16() << 16 | ReadUInt16();
        }

        /// <summary>
        /// ReadBytes extracts fil length bytes, starting at the current position in the object
        /// </summary>
        /// <param name="length"></param>
        public byte[] ReadBytes(int length)
        {
            var output = new byte[length];
            for (var i = 0; i < length; i++)
                output[i] = ReadByte();
            return output;
        }

        /// <summary>
        /// ReadDomainName static method that extracts a domain name from the sequence of bytes SupPly.
        /// Accordingly IN DNS records domain names are stored in a special format which we convert.
        /// In addition subdomain names in the records can be compressed referring to other subdomains.
        /// </summary>
        public string ReadDomainName()
        {
            var domain = new StringBuilder();
            var part = 0;
            // A zero length byte ends the name. Past the end of the data ReadByte also returns 0,
            // so truncated input still stops the loop.
            while ((part = ReadByte()) > 0)
            {
                // When the top two bits are set, this is a compression pointer: its other 6 bits
                // and the next byte form a 14-bit offset. For example, 0xC0 then 0x0C points to
                // offset 12.
                if ((part & 0xC0) == 0xC0)
                {
                    // A compression pointer always refers to a prior occurrence in the message
                    var pointerPosition = position - 1;
                    var offset = ((part & 0x3F) << 8) | ReadByte();
                    // Only backward pointers are followed, so a chain of pointers cannot loop
                    // forever. Otherwise the name read so far is returned.
                    if (offset >= pointerPosition)
                    {
                        break;
                    }
                    // A separate reader follows the pointer. This reader stays just after the two
                    // pointer bytes, so the record fields that follow remain aligned.
                    var target = new DataReader(data, offset);
                    domain.Append(target.ReadDomainName());
                    return domain.ToString();
                }
                while (part > 0)
                {
                    domain.Append(ReadChar());
                    part--;
                }
                domain.Append('.');
            }

            // An empty name, the DNS root, is returned as ".".
            return domain.Length > 0 ? domain.ToString() : ".";
        }

        private byte ReadByte()
        {
            // Reads beyond the buffer yield 0 instead of throwing.
            if (position >= data.Length)
                return 0;
            return data[position++];
        }

        private char ReadChar()
        {
            return (char)ReadByte();
        }
    }
}
