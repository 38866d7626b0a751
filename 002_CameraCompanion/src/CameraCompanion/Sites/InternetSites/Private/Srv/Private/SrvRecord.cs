namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System.Collections.Generic;

    /// <summary>
    ///     SRV record.
    /// </summary>
    internal class SrvRecord
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SrvRecord" /> class.
        /// </summary>
        /// <param name="header">  Header.  </param>
        /// <param name="question"> Question.  </param>
        /// <param name="answer"> Answer.  </param>
        /// <param name="authorityEntries"> Authority entries.  </param>
        /// <param name="additionalEntries"> Additional entries.  </param>
        public SrvRecord(
            Header header,
            Question question,
            Answer answer,
            IEnumerable<Authority> authorityEntries,
            IEnumerable<Additional> additionalEntries)
        {
            // Properties are set only here. RecordResolver checks Answer for null before use. The
            // entry sequences are stored as passed, not copied, so AdditionalEntries is enumerated
            // each time it is searched.
            this.Header = header;
            this.Question = question;
            this.Answer = answer;
            this.AuthorityEntries = authorityEntries;
            this.AdditionalEntries = additionalEntries;
        }

        /// <summary>
        ///     Gets the header.
        /// </summary>
        public Header Header { get; private set; }

        /// <summary>
        ///     Gets the question.
        /// </summary>
        public Question Question { get; private set; }

        /// <summary>
        ///     Gets the answer.
        /// </summary>
        public Answer Answer { get; private set; }

        /// <summary>
        ///     Gets the Authority Entries.
        /// </summary>
        public IEnumerable<Authority> AuthorityEntries { get; private set; }

        /// <summary>
        ///     Gets the Additional Entries.
        /// </summary>
        public IEnumerable<Additional> AdditionalEntries { get; private set; }
    }
}
