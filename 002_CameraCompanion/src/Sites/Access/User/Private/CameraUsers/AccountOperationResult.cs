using System;
using System.Linq;
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// Account operation result.
    /// </summary>
    internal class AccountOperationResult
    {
        #region Fields
        /// <summary>
        /// The reference is kept as given. A lazily evaluated sequence is re-run on each read of
        /// Successful or CamerasWithError.
        /// </summary>
        private readonly IEnumerable<Camera> camerasWithError;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountOperationResult"/> class.
        /// </summary>
        /// <param name="camerasWithError">Cameras where operation has failed.</param>
        /// <exception cref="ArgumentNullException" />
        public AccountOperationResult(IEnumerable<Camera> camerasWithError)
        {
            Parameter.RequiresNotNull(camerasWithError);
            this.camerasWithError = camerasWithError;
        }

        /// <summary>
        /// Gets if operation is successful.
        /// </summary>
        public bool Successful
        {
            get
            {
                // An empty sequence means success. Each read enumerates the sequence again.
                return !this.camerasWithError.Any();
            }
        }

        /// <summary>
        /// Gets cameras that has failed operation.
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
