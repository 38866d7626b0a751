/*
 * Holds a password in memory with a flag for whether it is saved, and clears the saved copy and
 * the in-memory copy separately. IStringProtector declares pairs of protect and unprotect calls,
 * scoped to the current user or to the local computer.
 */
namespace CameraCompanion.Sites.Access.Password
{
    using Telvonex.Core.DependencyInjection;

    [SingleInstance]
    public interface IPasswordService
    {
        string Password { get; }
        bool SavePassword { get; }
        void SetPassword(string password, bool savePassword);
        void ResetSavedPassword();
        void ResetInMemoryPassword();
    }

    public interface IStringProtector
    {
        string ProtectWithCurrentUser(string unprotectedText);
        string ProtectWithLocalComputer(string unprotectedText);
        string UnprotectWithLocalComputer(string protectedText);
        string UnprotectWithCurrentUser(string protectedText);
    }
}
