namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    /// <summary>
    /// Records found in the Answer section of the response
    /// </summary>
    internal class Answer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Answer(string domain, int answerType, int answerClass, uint ttl, int responseLength, int priority, int weight, int port, string target)
        {
            // Set only here; the private setters keep parsed records immutable.
            Domain = domain;
            AnswerType = answerType;
            AnswerClass = answerClass;
            // TTL is an unsigned 32-bit count of seconds.
            TTL = ttl;
            ResponseLength = responseLength;
            // Priority, weight, port and target are SRV record data, read straight after the
            // length field. Each number is 16 bits, so it ranges from 0 to 65535.
            Priority = priority;
            Weight = weight;
            Port = port;
            // Target is a domain name and may have been expanded from compression pointers.
            Target = target;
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
        /// The answer type
        /// </summary>
        public int AnswerType
        {
            get;
            private set;
        }

        /// <summary>
        /// The class of the answer
        /// </summary>
        public int AnswerClass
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
        /// The priority of the answer
        /// </summary>
        public int Priority
        {
            get;
            private set;
        }

        /// <summary>
        /// The weight of the answer
        /// </summary>
        public int Weight
        {
            get;
            private set;
        }

        /// <summary>
        /// The port that should be used
        /// </summary>
        public int Port
        {
            get;
            private set;
        }

        /// <summary>
        /// The target
        /// </summary>
        public string Target
        {
            get;
            private set;
        }
    }
}
