namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// Specifies the state of a user account on the cameras in the site.
    /// </summary>
    internal class UserAccount
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserAccount"/> class.
        /// </summary>
        /// <param name="accountExist">Status of the account.</param>
        /// <param name="hasPassword">Specify if account have a password or not.</param>
        /// <param name="canUsePtz">Specify if PTZ is supported.</param>
        public UserAccount(AccountExist accountExist, bool hasPassword, bool canUsePtz)
        {
            // AccountExist tells whether the account is on all, some or none of the site's
            // cameras. The two flags are single values for the whole site.
            this.AccountExist = accountExist;
            this.HasPassword = hasPassword;
            this.CanUsePtz = canUsePtz;
        }

        /// <summary>
        /// Gets if account supports ptz.
        /// </summary>
        public bool CanUsePtz { get; private set; }

        /// <summary>
        /// Gets if has a password.
        /// </summary>
        public bool HasPassword { get; private set; }

        /// <summary>
        /// Gets if account exists.
        /// </summary>
        public AccountExist AccountExist { get; private set; }
    }
}
