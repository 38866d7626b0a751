using System;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Properties;
using CameraCompanion.RemoteAccess.Configuration.Private;

namespace CameraCompanion.Components.Configuration.InternetAccess
{
    /// <summary>
    /// Class tracking whether the user should be shown a warning when trying to expose a camera to the Internet.
    /// 
    /// A thread safe singleton is created by using the <c>SingleInstanceAttribute</c> property.
    /// </summary>
    [SingleInstance]
    internal class RemoteAccessWarningService : IRemoteAccessWarningService
    {
        private readonly IViewService viewService;
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// Starts as true and is cleared only after the user confirms once. Nothing sets it back to
        /// true.
        /// </summary>
        private bool showEnableRemoteAccessCameraWarning = true;

        /// <summary>
        /// Creates the threadsafe remote access warning service, which keeps track of whether the user should be
        /// notified when attempting to expose a camera to the Internet
        /// </summary>
        /// <param name="viewService">The UI view service used to notify the user.</param>
        /// <param name="dispatcherService">Dispatcher service to dispatch Action to UI thread.</param>
        public RemoteAccessWarningService(IViewService viewService, IDispatcherService dispatcherService)
        {
            this.viewService = viewService;
            this.dispatcherService = dispatcherService;
        }

        /// <summary>
        /// Give the user a warning about exposing the camera to the Internet. They will have the option to disable the warning for the remainder of the application's lifetime.
        /// </summary>
        /// <param name="owner">UI element owning this user dialog.</param>
        /// <param name="isRemote">Whether the remote access already enabled/disabled.</param>
        /// <returns>Whether the warning was successful. If <c>true</c>, the warning process was a success and the action can continue.</returns>
        public bool DisableRemoteAccess(IViewModelBase owner, bool isRemote)
        {
            Parameter.RequiresNotNull(owner);
            // The check, the dialog and the flag update all run on the UI thread, and the
            // delegate's result is returned to the caller.
            return dispatcherService.DispatchOnUIThread(() =>
                {
                    if (showEnableRemoteAccessCameraWarning)
                    {
                        // When isRemote is false there is no prompt, and the call returns true.
                        if (isRemote)
                        {
                            if (System.Windows.MessageBoxResult.OK !=
                                viewService.ShowMessageBox(
                                    owner, Resources.RemoteAccessWarningService_Disable.FormatUI(),
                                    Resources.RemoteAccessControl_Title, System.Windows.MessageBoxButton.OKCancel,
                                    System.Windows.MessageBoxImage.Exclamation))
                            {
                                // Cancel or closing the dialog leaves the flag set, so the warning
                                // appears again on the next call.
                                return false;
                            }

                            // After the first OK, later calls skip the prompt for the life of this
                            // single instance.
                            this.showEnableRemoteAccessCameraWarning = false;
                        }
                    }

                    return true;
                });
        }
    }
}
