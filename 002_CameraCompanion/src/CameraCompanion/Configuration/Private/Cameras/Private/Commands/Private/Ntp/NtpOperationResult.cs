using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp
{
    /// <summary>
    /// Contains the result from setting NTP server on cameras.
    /// </summary>
    internal class NtpOperationResult
    {
        /// <summary>
        /// The sequence is stored as given and enumerated again on every access to Successful or
        /// CamerasWithError.
        /// </summary>
        private readonly IEnumerable<Camera> camerasWithError;

        public NtpOperationResult(IEnumerable<Camera> camerasWithError)
        {
            this.camerasWithError = camerasWithError;
        }

        /// <summary>
        /// Gets a value indicating whether setting NTP server has been successful.
        /// </summary>
        public bool Successful
        {
            get
            {
                // This is also true when there were no cameras at all.
                return !this.camerasWithError.Any();
            }
        }

        /// <summary>
        /// Gets a collection of cameras which NTP could not be set.
        /// </summary>
        public IEnumerable<Camera> CamerasWithError
        {
            get
            {
                return this.camerasWithError;
            }
        }
    }
}
