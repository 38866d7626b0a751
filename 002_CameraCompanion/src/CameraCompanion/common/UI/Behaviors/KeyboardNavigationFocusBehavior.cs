/*
 * Tracks whether an element got keyboard focus through the keyboard and exposes this as the
 * read-only attached HasNavigationFocus, which styles can trigger on. Setting
 * ObserveNavigationFocus to true hooks GotKeyboardFocus and Unloaded, and setting it to false
 * unhooks them. When focus arrives and the most recent input device was the keyboard, the flag is
 * set and LostKeyboardFocus is hooked; that handler clears the flag and unhooks itself. Unloaded
 * removes the focus and unload hooks, which ends observation without changing the
 * ObserveNavigationFocus value.
 */
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Common.UI.Behaviors
{
    public static class KeyboardNavigationFocusBehavior
    {
        public static readonly DependencyProperty ObserveNavigationFocusProperty = DependencyProperty.RegisterAttached(
            "ObserveNavigationFocus",
            typeof(bool),
            typeof(KeyboardNavigationFocusBehavior),
            new UIPropertyMetadata(false, OnObserveNavigationFocusPropertyChanged));

        /// <summary>
        /// Outside code can read HasNavigationFocus through the public property, but only
        /// SetHasNavigationFocus, which holds this private key, can write it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "The property key must be defined before the property itself")]
        private static readonly DependencyPropertyKey HasNavigationFocusPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
                "HasNavigationFocus",
                typeof(bool),
                typeof(KeyboardNavigationFocusBehavior),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasNavigationFocusProperty = HasNavigationFocusPropertyKey.DependencyProperty;

        public static bool GetObserveNavigationFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(ObserveNavigationFocusProperty);
        }

        public static void SetObserveNavigationFocus(
            DependencyObject obj,
            bool value)
        {
            obj.SetValue(ObserveNavigationFocusProperty, value);
        }

        public static bool GetHasNavigationFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasNavigationFocusProperty);
        }

        private static void SetHasNavigationFocus(
            DependencyObject obj,
            bool value)
        {
            obj.SetValue(HasNavigationFocusPropertyKey, value);
        }

        private static void OnObserveNavigationFocusPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as FrameworkElement;
            if (uiElement == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                uiElement.GotKeyboardFocus += OnGotKeyboardFocus;
                uiElement.Unloaded += OnUnloaded;
            }
            else
            {
                uiElement.GotKeyboardFocus -= OnGotKeyboardFocus;
                uiElement.Unloaded -= OnUnloaded;
            }
        }

        private static void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus that comes from a mouse click or a touch leaves the flag false, because only a
            // keyboard as the most recent device passes this check.
            if (InputManager.Current.MostRecentInputDevice is KeyboardDevice)
            {
                var uiElement = (UIElement)sender;
                SetHasNavigationFocus(uiElement, true);
                // LostKeyboardFocus is hooked only for as long as the flag is true.
                uiElement.LostKeyboardFocus += OnLostKeyboardFocus;
            }
        }

        private static void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var uiElement = (UIElement)sender;
            SetHasNavigationFocus(uiElement, false);
            uiElement.LostKeyboardFocus -= OnLostKeyboardFocus;
        }

        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The hard cast holds because the change callback attaches this handler only to
            // FrameworkElements.
            var uiElement = (FrameworkElement)sender;
            uiElement.GotKeyboardFocus -= OnGotKeyboardFocus;
            uiElement.Unloaded -= OnUnloaded;
        }
    }
}
