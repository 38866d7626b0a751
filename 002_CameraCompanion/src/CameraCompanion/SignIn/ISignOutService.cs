/*
 * Signs out; the sign-in page action and the in-wizard check are supplied from outside as settable
 * delegates.
 */
namespace CameraCompanion.SignIn
{
    using System;

    using Telvonex.Core.DependencyInjection;

    [SingleInstance]
    internal interface ISignOutService
    {
        Action ShowSignInPageAction { get; set; }
        Func<bool> IsInWizard { get; set; }
        void SignOut();
    }
}
