using System.Net;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    /// <summary>
    /// Resource record found in the Additional section of the response
    /// </summary>
    internal class Additional
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Additional(string domain, int authorityType, int authorityClass, uint ttl, int responseLength, IPAddress address)
        {
            // Values are set only here, and the properties have private setters, so a parsed
            // record is immutable.
            Domain = domain;
            AuthorityType = authorityType;
            AuthorityClass = authorityClass;
            TTL = ttl;
            // Length of the record data in bytes; RecordDataReader consumes exactly this many
            // bytes for it.
            ResponseLength = responseLength;
            // Holds IPAddress.Any when the record data is neither 4 nor 16 bytes, so it is never
            // null when built by RecordDataReader.
            Address = address;
        }

        /// <summary>
        /// Gets the domain this section affects
        /// </summary>
        public string Domain
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the authority type
        /// </summary>
        public int AuthorityType
        {
            get;
            private set;
        }

        /// <summary>
        ///  Gets the class of the authority
        /// </summary>
        public int AuthorityClass
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the time to live of the data in the record
        /// </summary>
        public uint TTL
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the length of the record data
        /// </summary>
        public int ResponseLength
        {
            get;
            private set;
        }

        /// <summary>
        /// The IP-address that the domain resolves to
        /// </summary>
        public IPAddress Address
        {
            get;
            private set;
        }
    }
}
