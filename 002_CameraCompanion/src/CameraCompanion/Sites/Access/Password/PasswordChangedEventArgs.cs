/*
 * Event data for a password change, telling handlers whether the password was removed and what the
 * new password string is, both fixed at construction.
 */
namespace CameraCompanion.Sites.Access.Password
{
    using System;

    public class PasswordChangedEventArgs : EventArgs
    {
        public PasswordChangedEventArgs(bool isPasswordRemoved, string newPassword)
        {
            IsPasswordRemoved = isPasswordRemoved;
            NewPassword = newPassword;
        }

        public bool IsPasswordRemoved { get; private set; }

        public string NewPassword { get; private set; }
    }
}
