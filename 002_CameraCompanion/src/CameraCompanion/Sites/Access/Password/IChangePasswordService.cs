/*
 * Changes the password and returns a list of ChangePasswordResult, one per entry. It exposes
 * whether password protection is on and declares a PasswordChanged event. The result kinds
 * separate no contact from camera-side errors and from rejected credentials.
 */
namespace CameraCompanion.Sites.Access.Password
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Telvonex.Core.DependencyInjection;

    public enum ChangePasswordResultType
    {
        Ok,
        NoContact,
        CameraError,
        InvalidCredentials
    }

    [SingleInstance]
    public interface IChangePasswordService
    {
        event EventHandler<PasswordChangedEventArgs> PasswordChanged;

        bool IsPasswordProtected { get; }
        Task<IList<ChangePasswordResult>> ChangePasswordAsync(string newPassword);
    }
}
