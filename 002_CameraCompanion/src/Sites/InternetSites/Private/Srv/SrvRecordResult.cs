using System.Net;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Private.Srv
{
    /// <summary>
    /// Result from a <see cref="ISrvRecordService.GetSrvRecordAsync"/>
    /// </summary>
    internal class SrvRecordResult
    {
        /// <summary>
        /// Constructs a successful <see cref="SrvRecordResult"/> with the specified <paramref name="ipEndPoint"/>
        /// </summary>
        /// <param name="ipEndPoint"></param>
        public SrvRecordResult(IPEndPoint ipEndPoint)
        {
            // A successful result always carries an endpoint.
            Parameter.RequiresNotNull(ipEndPoint, nameof(ipEndPoint));

            IpEndPoint = ipEndPoint;
            IsSuccessful = true;
        }

        /// <summary>
        /// Only Failed uses this constructor. IpEndPoint stays null and IsSuccessful stays false,
        /// so check IsSuccessful before reading IpEndPoint. Failed builds a new instance on every
        /// access.
        /// </summary>
        private SrvRecordResult()
        {
        }

        /// <summary>
        /// Gets a failed <see cref="SrvRecordResult"/>
        /// </summary>
        public static SrvRecordResult Failed => new SrvRecordResult { IsSuccessful = false };

        /// <summary>
        /// Gets the successfully resolved <see cref="IPEndPoint"/>
        /// </summary>
        public IPEndPoint IpEndPoint
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the connection was successfully resolved
        /// </summary>
        public bool IsSuccessful
        {
            get;
            private set;
        }
    }
}
