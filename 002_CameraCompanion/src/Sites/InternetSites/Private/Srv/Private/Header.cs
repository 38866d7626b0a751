namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{

    /// <summary>
    /// DNS Record header contains how many sections has to be read
    /// See https://tools.ietf.org/html/rfc1035 for specification,
    /// especially section 4.1 
    /// </summary>
    internal class Header
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Header(int id, int flags, int nbrOfQuestions, int nbrOfAnswers, int nbrOfAuthorities, int nbrOfAdditionals)
        {
            // Arguments follow wire order: six 16-bit fields, 12 bytes in all, so each count
            // ranges from 0 to 65535. RecordDataReader uses the counts to decide how many records
            // to read per section.
            Id = id;
            Flags = flags;
            NbrOfQuestions = nbrOfQuestions;
            NbrOfAnswers = nbrOfAnswers;
            NbrOfAuthorities = nbrOfAuthorities;
            NbrOfAdditionals = nbrOfAdditionals;
        }

        /// <summary>
        /// The Id of this DNS packet
        /// </summary>
        public int Id
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Flags for the DNS header
        /// </summary>
        public int Flags
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of questions in the response
        /// </summary>
        public int NbrOfQuestions
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of answers in response
        /// </summary>
        public int NbrOfAnswers
        {
            // RecordDataReader keeps only the first answer, but it still reads all of them to move
            // past them.
            get;
            private set;
        }

        /// <summary>
        /// Number of authoritative answers in the response
        /// </summary>
        public int NbrOfAuthorities
        {
            get;
            private set;
        }

        /// <summary>
        ///  Number of additional resources in the response
        /// </summary>
        public int NbrOfAdditionals
        {
            get;
            private set;
        }
    }
}
