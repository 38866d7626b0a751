using Telvonex.Core.Contracts;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    /// <summary>
    /// The states of the operator and viewer accounts on one camera, or that they could not be read.
    /// </summary>
    internal class AccountStatesResult
    {
        #region Fields
        private readonly AccountInfo operatorAccount;
        private readonly AccountInfo viewerAccount;
        private readonly bool hasError;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountStatesResult"/> class.
        /// </summary>
        /// <param name="operatorAccount">The operator account on the camera.</param>
        /// <param name="viewerAccount">The viewer account on the camera.</param>
        public AccountStatesResult(AccountInfo operatorAccount, AccountInfo viewerAccount)
        {
            Parameter.RequiresNotNull(operatorAccount);
            Parameter.RequiresNotNull(viewerAccount);
            this.operatorAccount = operatorAccount;
            this.viewerAccount = viewerAccount;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountStatesResult"/> class.
        /// </summary>
        /// <param name="hasError">If the account states could not be read from the camera.</param>
        public AccountStatesResult(bool hasError)
        {
            Parameter.Requires(hasError);
            this.hasError = hasError;
        }

        /// <summary>
        /// Gets flag if the account states could not be read from the camera.
        /// </summary>
        public bool HasError
        {
            get
            {
                return this.hasError;
            }
        }

        /// <summary>
        /// Gets the operator account.
        /// </summary>
        public AccountInfo Operator
        {
            get
            {
                return this.operatorAccount;
            }
        }

        /// <summary>
        /// Gets the viewer account.
        /// </summary>
        public AccountInfo Viewer
        {
            get
            {
                return this.viewerAccount;
            }
        }
    }
}
