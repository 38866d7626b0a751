namespace CameraCompanion.Components.KeyboardManagement
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using ApplicationWindow;

    /// <summary>
    /// Global keyboard service that manages global keyboard shortcuts
    /// </summary>
    [SingleInstance]
    public class GlobalKeyboardService : IGlobalKeyboardService
    {
        private readonly IMainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// Listeners from all windows share this list. Each window gets one KeyDown handler, added
        /// with its first listener and removed with its last.
        /// </summary>
        private readonly IList<KeyListener> keyListeners;

        public GlobalKeyboardService(IMainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            keyListeners = new List<KeyListener>();
        }

        /// <summary>
        /// Register function to be called when a given key and modifiers are pressed.
        /// This need to be deregistered before the window is closed.
        /// If an ownerWindow is given, the key listener will only be active while that 
        /// window is active.
        /// </summary>
        public void RegisterKeyListener(KeyGesture keyGesture, System.Func<bool> keyDownFunction, IViewModelBase viewModel = null)
        {
            // Only a supplied view model is checked. The main window view model is used as given.
            if (viewModel != null)
            {
                Parameter.Requires(
                    viewModel.View != null,
                    "View model must be connected to a view.");
            }

            var ownerViewModel = viewModel ?? mainWindowViewModel;
            // Listeners are scoped to the window that contains the view's element. This is null
            // when no Window is found above the element.
            var window = GetParentWindowObject(ownerViewModel.View.Element);

            if (keyListeners.Any(
                listener => listener.AreKeyAndWindowEqual(keyGesture, window)))
            {
                // A gesture already registered for the same window is reported through
                // Asserter.Fail.
                Asserter.Fail("Key gesture already registered for this window, " + keyGesture);
            }

            // Add keydown listener if not already added
            if (!keyListeners.Any(listener => ReferenceEquals(listener.Window, window)))
            {
                // A second handler on the same window would make HandleKeyEvent run twice per key
                // press.
                Keyboard.AddKeyDownHandler(window, HandleKeyEvent);
            }

            keyListeners.Add(new KeyListener(keyGesture, keyDownFunction, window, ownerViewModel));
        }

        /// <summary>
        /// Unregister a previously registered key listener for a given gesture.
        /// This must be called before the ownerWindow is closed.
        /// </summary>
        public void UnregisterKeyListener(KeyGesture keyGesture, IViewModelBase viewModel = null)
        {
            // The lookup is by view model, not window, so it must match the view model used at
            // registration. Null means the main window view model on both sides.
            var ownerViewModel = viewModel ?? mainWindowViewModel;

            // Find key listener and remove it from the list
            var keyListener =
                keyListeners.FirstOrDefault(
                    listener => listener.AreKeyAndViewModelEqual(keyGesture, ownerViewModel));

            if (keyListener == null)
            {
                Log.Info("Could not find key listener for specified gesture: {0}", keyGesture.Key);
                return;
            }

            // Only the first matching listener is removed.
            keyListeners.Remove(keyListener);

            // If there are no more registered listeners for this window then remove
            // the keydown handler
            if (!keyListeners.Any(listener => ReferenceEquals(listener.Window, keyListener.Window)))
            {
                Keyboard.RemoveKeyDownHandler(keyListener.Window, HandleKeyEvent);
            }
        }

        /// <summary>
        /// Handles a key event in this service
        /// </summary>
        private void HandleKeyEvent(object sender, KeyEventArgs e)
        {
            // The sender is the window the handler was attached to.
            var window = sender as DependencyObject;

            var match = keyListeners.FirstOrDefault(
                 kl => kl.KeyGesture.Matches(sender, e) && ReferenceEquals(kl.Window, window));

            if (match != null)
            {
                // The first matching listener wins. Returning false leaves the event unhandled, so
                // it keeps routing.
                e.Handled = match.KeyDownFunction();
            }
        }

        /// <summary>
        /// Recursive method to find the parent window object that has the given child in its visual tree
        /// </summary>
        private static DependencyObject GetParentWindowObject(DependencyObject child)
        {
            // The starting element may itself be the window.
            if (child as Window != null)
            {
                return child;
            }

            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return null;
            }

            var window = parentObject as Window;
            // Walks up the visual tree and returns null if no Window is reached.
            return window == null ? GetParentWindowObject(parentObject) : parentObject;
        }

        private class KeyListener
        {
            public KeyListener(KeyGesture keyGesture, System.Func<bool> keyDownFunction, DependencyObject window, IViewModelBase ownerViewModel)
            {
                KeyGesture = keyGesture;
                KeyDownFunction = keyDownFunction;
                Window = window;
                OwnerViewModel = ownerViewModel;
            }

            public KeyGesture KeyGesture { get; private set; }

            public System.Func<bool> KeyDownFunction { get; private set; }

            public DependencyObject Window { get; private set; }

            private IViewModelBase OwnerViewModel { get; set; }

            public bool AreKeyAndViewModelEqual(KeyGesture keyGesture, IViewModelBase viewModel)
            {
                // Key and modifiers are compared by value, so a new KeyGesture instance with the
                // same keys matches.
                return KeyGesture.Key == keyGesture.Key && KeyGesture.Modifiers == keyGesture.Modifiers && OwnerViewModel == viewModel;
            }

            public bool AreKeyAndWindowEqual(KeyGesture keyGesture, DependencyObject window)
            {
                return KeyGesture.Key == keyGesture.Key && KeyGesture.Modifiers == keyGesture.Modifiers && ReferenceEquals(Window, window);
            }
        }
    }
}
