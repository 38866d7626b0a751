namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System.Collections.Generic;
    using System.Linq;
    using Telvonex.Core.Contracts;

    /// <summary>
    ///     Network request to resolve SRV record.
    /// </summary>
    internal class Request
    {
        /// <summary>
        /// Both sequences are stored as passed and joined lazily, so every read of RequestData
        /// enumerates them again and reflects later changes to them.
        /// </summary>
        private readonly IEnumerable<byte> header;
        private readonly IEnumerable<byte> question;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Request" /> class.
        /// </summary>
        /// <param name="header">  Header.  </param>
        /// <param name="question"> The original quest. </param>
        public Request(IEnumerable<byte> header, IEnumerable<byte> question)
        {
            Parameter.RequiresNotNull(header);
            Parameter.RequiresNotNull(question);
            this.header = header;
            this.question = question;
        }

        /// <summary>
        ///     Gets the data for request.
        /// </summary>
        public IEnumerable<byte> RequestData => this.header.Concat(this.question);
    }
}
