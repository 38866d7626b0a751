namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    /// <summary>
    /// A question entry is a name followed by a 16-bit type and a 16-bit class. RecordDataReader
    /// keeps only the first one, though it reads all of them to move the cursor on.
    /// </summary>
    internal class Question
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Question(string domain, int questionType, int questionClass)
        {
            Domain = domain;
            QuestionType = questionType;
            QuestionClass = questionClass;
        }

        /// <summary>
        /// Gets the domain name
        /// </summary>
        public string Domain
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the question type
        /// </summary>
        public int QuestionType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the question class
        /// </summary>
        public int QuestionClass
        {
            get;
            private set;
        }
    }
}
