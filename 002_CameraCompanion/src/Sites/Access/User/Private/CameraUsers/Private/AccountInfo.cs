using Telvonex.Core.Contracts;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    /// <summary>
    /// Account info.
    /// </summary>
    internal class AccountInfo
    {
        #region Fields
        private readonly bool exists;
        private readonly bool hasPassword;
        private readonly bool canUsePtz;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountInfo"/> class.
        /// </summary>
        /// <param name="hasPassword">If account has password.</param>
        /// <param name="canUsePtz">If account can use ptz.</param>
        public AccountInfo(bool hasPassword, bool canUsePtz)
        {
            // This constructor always describes an existing account.
            this.exists = true;
            this.hasPassword = hasPassword;
            this.canUsePtz = canUsePtz;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountInfo"/> class.
        /// </summary>
        /// <param name="exists">If account exists.</param>
        public AccountInfo(bool exists)
        {
            // Only false is accepted here. HasPassword and CanUsePtz then keep their default of
            // false.
            Parameter.Requires(!exists);
            this.exists = exists;
        }

        /// <summary>
        /// Gets flag if account exists.
        /// </summary>
        public bool Exists
        {
            get
            {
                return this.exists;
            }
        }

        /// <summary>
        /// Gets flag if account has password.
        /// </summary>
        public bool HasPassword
        {
            get
            {
                return this.hasPassword;
            }
        }

        /// <summary>
        /// Gets flag if account has ptz support.
        /// </summary>
        public bool CanUsePtz
        {
            get
            {
                return this.canUsePtz;
            }
        }
    }
}
