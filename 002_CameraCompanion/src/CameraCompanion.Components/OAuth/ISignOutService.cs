using System;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Components.OAuth
{
    /// <summary>
    /// Cleans up all data and resets the wizard.
    /// </summary>
    [SingleInstance]
    public interface ISignOutService
    {
        /// <summary>
        /// Gets or sets the action to be performed when the sign in page should be shown.
        /// </summary>
        Action ShowSignInPageAction { get; set; }
        /// <summary>
        /// Gets or sets the function to be performed when to check if sign out process appears in wizard.
        /// </summary>
        Func<bool> IsInWizard { get; set; }
        /// <summary>
        /// Logs the user out from the service, clear all the data and start setup wizard, if it was not already started.
        /// </summary>
        void SignOut();
    }
}
