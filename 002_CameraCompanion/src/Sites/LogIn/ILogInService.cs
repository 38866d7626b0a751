/*
 * Declares a cancellable login that takes a password as a plain string and a flag to save it, and
 * returns a LogInResult.
 */
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.UI.Mvvm;
using CameraCompanion.LogIn;

namespace CameraCompanion.Sites.LogIn
{
    internal interface ILogInService
    {
        Task<LogInResult> LogInAsync(string password, bool savePassword, CancellationToken ct);
    }
}
