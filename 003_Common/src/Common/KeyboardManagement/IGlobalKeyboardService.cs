/*
 * Contract for registering the main window's view model and for adding or removing key gesture
 * listeners, each optionally tied to a view model.
 */
using Telvonex.UI.Mvvm;
using System;
using System.Windows.Input;

namespace Common.KeyboardManagement
{
    public interface IGlobalKeyboardService
    {
        void RegisterMainWindow(IViewModelBase windowViewModel);

        void RegisterKeyListener(KeyGesture keyGesture, Func<bool> keyDownFunction, IViewModelBase viewModel = null);

        /// <summary>
        /// Takes no delegate, so a listener can only be identified here by its gesture and optional
        /// view model.
        /// </summary>
        void UnregisterKeyListener(KeyGesture keyGesture, IViewModelBase viewModel = null);
    }
}
