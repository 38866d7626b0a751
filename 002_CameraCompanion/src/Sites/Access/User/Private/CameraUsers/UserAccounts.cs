namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    /// <summary>
    /// Specifies the state of user accounts on the cameras in the site.
    /// </summary>
    internal class UserAccounts
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserAccounts"/> class.
        /// </summary>
        /// <param name="operatorAccount">The operator account.</param>
        /// <param name="viewerAccount">The viewer account.</param>
        public UserAccounts(UserAccount operatorAccount, UserAccount viewerAccount)
        {
            // Neither account is checked for null, but UserAccessControlViewModel dereferences
            // both without checks, so callers must pass non-null accounts.
            this.OperatorAccount = operatorAccount;
            this.ViewerAccount = viewerAccount;
        }

        /// <summary>
        /// Gets the operator user account.
        /// </summary>
        public UserAccount OperatorAccount { get; private set; }

        /// <summary>
        /// Gets the viewer user account.
        /// </summary>
        public UserAccount ViewerAccount { get; private set; }
    }
}
