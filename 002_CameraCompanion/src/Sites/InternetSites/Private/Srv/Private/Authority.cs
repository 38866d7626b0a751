namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    /// <summary>
    /// Resource record found in the Authority section of the response
    /// </summary>
    internal class Authority
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Authority(string domain, int authorityType, int authorityClass, uint ttl, int responseLength, string targetDomain)
        {
            // Set only here; the private setters keep parsed records immutable.
            Domain = domain;
            AuthorityType = authorityType;
            AuthorityClass = authorityClass;
            TTL = ttl;
            // Length of the record data as read from the message.
            ResponseLength = responseLength;
            // TargetDomain is the record data read as a domain name, with any compressed parts
            // expanded by DataReader.
            TargetDomain = targetDomain;
        }

        /// <summary>
        /// The domain this section affects
        /// </summary>
        public string Domain
        {
            get;
            private set;
        }

        /// <summary>
        /// The authority type
        /// </summary>
        public int AuthorityType
        {
            get;
            private set;
        }

        /// <summary>
        /// The class of the authority
        /// </summary>
        public int AuthorityClass
        {
            get;
            private set;
        }

        /// <summary>
        /// The time to live of the data in the record
        /// </summary>
        public uint TTL
        {
            get;
            private set;
        }

        /// <summary>
        /// The length of the record data
        /// </summary>
        public int ResponseLength
        {
            get;
            private set;
        }

        /// <summary>
        /// The domain that authorize the client
        /// </summary>
        public string TargetDomain
        {
            get;
            private set;
        }
    }
}
