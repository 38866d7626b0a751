using Telvonex.UI.UIDispatcher;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Behaviors for the Telvonex text box.
    /// </summary>
    internal static class TextBoxBehaviors
    {
        /// <summary>
        /// Identifies the SelectAllTextOnFocus dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectAllTextOnFocusProperty =
            DependencyProperty.RegisterAttached(
            "SelectAllTextOnFocus",
            typeof(bool),
            typeof(TextBoxBehaviors),
            new PropertyMetadata(SetSelectAllTextOnFocusChanged));

        /// <summary>
        /// Identifies the FocusOnLoaded dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusOnLoadedProperty =
            DependencyProperty.RegisterAttached(
            "FocusOnLoaded",
            typeof(bool),
            typeof(TextBoxBehaviors),
            new PropertyMetadata(SetFocusOnLoadedChanged));

        /// <summary>
        /// Gets a value indicating wether the all text should be selected when
        /// getting focus. If focus is gained by clicking on the text box then
        /// the text is not selected to let the user change the cursor position.
        /// </summary>
        /// <param name="target">The textbox to apply the behavior to.</param>
        public static bool GetSelectAllTextOnFocus(DependencyObject target)
        {
            return (bool)target.GetValue(SelectAllTextOnFocusProperty);
        }

        /// <summary>
        /// Sets a value indicating wether the all text should be selected when
        /// getting focus. If focus is gained by clicking on the text box then
        /// the text is not selected to let the user change the cursor position.
        /// </summary>
        /// <param name="target">The textbox to apply the behavior to.</param>
        /// <param name="value">True if text should be selected, otherwise false.</param>
        public static void SetSelectAllTextOnFocus(DependencyObject target, bool value)
        {
            target.SetValue(SelectAllTextOnFocusProperty, value);
        }

        /// <summary>
        /// Gets a value indicating that upon inflating the textbox the keyboard focus
        /// is set to the textbox.
        /// </summary>
        /// <param name="target">The text box to apply on.</param>
        public static bool GetFocusOnLoaded(DependencyObject target)
        {
            return (bool)target.GetValue(FocusOnLoadedProperty);
        }

        /// <summary>
        /// Sets a value indicating that upon inflating the textbox the keyboard focus
        /// is set to the textbox.
        /// </summary>
        /// <param name="target">The text box to apply on.</param>
        /// <param name="value">True if focus should be set on load, otherwise false.</param>
        public static void SetFocusOnLoaded(DependencyObject target, bool value)
        {
            target.SetValue(FocusOnLoadedProperty, value);
        }

        /// <summary>
        /// True if all text should be selected when gaining focus.
        /// </summary>
        /// <param name="target">The target element that holds the attached property.</param>
        /// <param name="e">Callback eventt args containing the new value.</param>
        private static void SetSelectAllTextOnFocusChanged(
                                        DependencyObject target,
                                        DependencyPropertyChangedEventArgs e)
        {
            // Any UIElement is accepted. The focus events bubble and the mouse event tunnels, so
            // setting this on a container also covers the text boxes inside it.
            var element = target as UIElement;
            if (element == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // A click on an unfocused text box only gives it focus. Marking the click handled
                // stops the text box from placing the caret, which would clear the selection made
                // on focus. Later clicks pass through and position the caret.
                element.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
                element.GotKeyboardFocus += SelectAllText;
                // Both logical and keyboard focus select all; selecting twice is harmless.
                element.GotFocus += SelectAllText;
            }
            else
            {
                // This callback runs only when the value actually changes, so handlers are never
                // added twice for repeated true values.
                element.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
                element.GotKeyboardFocus -= SelectAllText;
                element.GotFocus -= SelectAllText;
            }
        }

        /// <summary>
        /// True if the textbox should be focused when loaded.
        /// </summary>
        /// <param name="target">The target element that holds the attached property.</param>
        /// <param name="e">Callback event args containing the new value.</param>
        private static void SetFocusOnLoadedChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            // FocusOnLoaded applies only to a TextBox; on other elements setting it does nothing.
            var element = target as TextBox;
            if (element == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                element.Loaded += OnLoaded;
            }
            else
            {
                element.Loaded -= OnLoaded;
            }
        }

        private static void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = FindTextBoxSource(e);
            if (textBox == null)
            {
                return;
            }

            if (!textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        private static TextBox FindTextBoxSource(MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as UIElement;
            // Walks up the visual tree from the clicked element to the nearest exact TextBox.
            // Subclasses do not match. If the original source is not a UIElement, or no TextBox is
            // found, the result is null.
            while (source != null && source.GetType() != typeof(TextBox))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            return (TextBox)source;
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // Acts only when the element that received focus is itself a TextBox, not some other
            // element inside the target.
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
                e.Handled = true;
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;

            // Focus is queued on the UI thread rather than set inside Loaded, so it runs after the
            // current load work completes.
            IDispatcherService uiDispatcher = new DispatcherService();

            // Loaded can fire again whenever the element is re-added to the tree, and focus is
            // taken again each time.
            uiDispatcher.BeginDispatchOnUIThread(() =>
            {
                if (textBox != null)
                {
                    textBox.Focus();
                    e.Handled = true;
                }
            });
        }
    }
}
