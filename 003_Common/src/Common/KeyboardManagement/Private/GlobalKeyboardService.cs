/*
 * Routes keyboard shortcuts to callbacks per window. Each registration records a gesture, a
 * callback, the top-level window of the owning view and the owner view model. A single KeyDown
 * handler is attached to a window when its first listener arrives and removed when its last one
 * leaves. Without an explicit view model, the owner is the main window's view model from
 * RegisterMainWindow, so RegisterMainWindow must be called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
namespace Common.KeyboardManagement.Private 
{

    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    [SingleInstance]
    internal class GlobalKeyboardService : IGlobalKeyboardService
    {
        private readonly IList<KeyListener> keyListeners;
        private IViewModelBase mainWindowViewModel;

        public GlobalKeyboardService()
        {
            this.keyListeners = new List<KeyListener>();
        }

        public void RegisterMainWindow(IViewModelBase windowViewModel)
        {
            this.mainWindowViewModel = windowViewModel;
        }

        public void RegisterKeyListener(KeyGesture keyGesture, Func<bool> keyDownFunction, IViewModelBase viewModel = null)
        {
            if (viewModel != null)
            {
                Parameter.Requires(viewModel.View != null, "View model must be connected to a view.");
            }

            var listenerOwner = viewModel ?? mainWindowViewModel;
            // The gesture is scoped to the window hosting the view, found by walking up the visual
            // tree from the view's element.
            var window = GetParentWindowObject(listenerOwner.View.Element);

            if (this.keyListeners.Any(listener => listener.AreKeyAndWindowEqual(keyGesture, window)))
            {
                // One window may hold a given key and modifier pair only once.
                Asserter.Fail("Key gesture already registered for this window, " + keyGesture);
            }

            // Register event handler only once per window
            if (!this.keyListeners.Any(listener => listener.Window == window)) 
            {
                Keyboard.AddKeyDownHandler(window, this.HandleKeyEvent);
            }

            this.keyListeners.Add(new KeyListener(keyGesture, keyDownFunction, window, listenerOwner));
        }
        
        public void UnregisterKeyListener(KeyGesture keyGesture, IViewModelBase viewModel = null)
        {
            var ownerViewModel = viewModel ?? mainWindowViewModel;

            // Lookup is by owner view model rather than by window, so the view model passed here
            // must be the one used, or defaulted, at registration.
            var keyListener = this.keyListeners.FirstOrDefault(listener => listener.AreKeyAndViewModelEqual(keyGesture, ownerViewModel));

            if (keyListener == null)
            {
                Log.Info("Could not find key listener for specified gesture: {0}", keyGesture.Key);
                return;
            }

            // Only the first matching listener is removed.
            this.keyListeners.Remove(keyListener);

            // No other keyListeners have the same window, unregister the global event handler
            if (!this.keyListeners.Any(listener => listener.Window == keyListener.Window))
            {
                Keyboard.RemoveKeyDownHandler(keyListener.Window, this.HandleKeyEvent);
            }
        }

        private void HandleKeyEvent(object sender, KeyEventArgs e)
        {
            var window = sender as DependencyObject;
            // The sender is the window the handler was attached to, so only that window's
            // listeners are considered; the first whose gesture matches handles the key.
            var keyListener = this.keyListeners.FirstOrDefault(kl => kl.KeyGesture.Matches(sender, e) && kl.Window == window);

            if (keyListener != null)
            {
                // A callback that returns false leaves the event unhandled, so it continues
                // routing to other handlers.
                e.Handled = keyListener.KeyDownFunction();
            }
        }

        /// <summary>
        /// Returns the element itself if it is a Window, otherwise the nearest Window ancestor, or
        /// null when the visual tree ends without one.
        /// </summary>
        private static DependencyObject GetParentWindowObject(DependencyObject child)
        {
            if (child is Window)
            {
                return child;
            }

            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return null;
            }

            return parentObject as Window ?? GetParentWindowObject(parentObject);
        }

        private class KeyListener
        {
            public KeyListener(KeyGesture keyGesture, Func<bool> keyDownFunction, DependencyObject window, IViewModelBase ownerViewModel)
            {
                this.KeyGesture = keyGesture;
                this.KeyDownFunction = keyDownFunction;
                this.Window = window;
                this.OwnerViewModel = ownerViewModel;
            }

            public KeyGesture KeyGesture { get; private set; }

            public Func<bool> KeyDownFunction { get; private set; }

            public DependencyObject Window { get; private set; }

            private IViewModelBase OwnerViewModel { get; set; }

            public bool AreKeyAndViewModelEqual(KeyGesture keyGesture, IViewModelBase viewModel)
            {
                // Gestures count as equal on Key and Modifiers alone, so display strings are
                // ignored.
                return this.KeyGesture.Key == keyGesture.Key &&
                       this.KeyGesture.Modifiers == keyGesture.Modifiers &&
                       this.OwnerViewModel == viewModel;
            }

            public bool AreKeyAndWindowEqual(KeyGesture keyGesture, DependencyObject window)
            {
                return this.KeyGesture.Key == keyGesture.Key &&
                       this.KeyGesture.Modifiers == keyGesture.Modifiers &&
                       this.Window == window;
            }
        }
    }
}
