namespace CameraCompanion.Sites.Access.User.Private
{
    using Telvonex.UI.Mvvm;

    using CameraUsers;

    /// <summary>
    /// Enables, edits and disables the operator and viewer accounts, and edits the administrator account, on the cameras
    /// of the site, asking the user in a dialog shown over <c>host</c>.
    /// </summary>
    internal interface IUserAccountManager
    {
        /// <summary>
        /// Asks for the account's password and PTZ right and adds the account to every camera; false when the dialog is canceled.
        /// </summary>
        bool Enable(IViewModelBase host, AccountType accountType);

        /// <summary>
        /// Removes the account from every camera that has it.
        /// </summary>
        void Disable(IViewModelBase host, AccountType accountType);

        /// <summary>
        /// Asks for the account's new password and PTZ right, starting from <paramref name="userAccount"/>, and sets them on
        /// every camera; false when the dialog is canceled.
        /// </summary>
        bool Edit(IViewModelBase host, AccountType accountType, UserAccount userAccount);

        /// <summary>
        /// Asks for the administrator's new password and changes it on every camera and in the site.
        /// </summary>
        void EditAdmin(IViewModelBase host);
    }
}
