/*
 * Code-behind for a share-path, user-name and password form. It focuses the empty path box on
 * load. It also remembers which of the three boxes last took keyboard focus, so that focus can go
 * back there when PasswordBox is enabled again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddManually
{
    public partial class NetworkShareControl : UserControl
    {
        /// <summary>
        /// This is set only by the three GotKeyboardFocus handlers and stays null until one of
        /// those boxes gains focus.
        /// </summary>
        private IInputElement lastInputElementWithFocus;

        public NetworkShareControl()
        {
            InitializeComponent();
            NetworkSharePathTextBox.Loaded += OnNetworkSharePathTextBoxLoaded;
            NetworkSharePathTextBox.GotKeyboardFocus += OnKeyBoardFocusChanged;
            UserNameBox.GotKeyboardFocus += OnKeyBoardFocusChanged;
            PasswordBox.GotKeyboardFocus += OnKeyBoardFocusChanged;
            PasswordBox.IsEnabledChanged += PasswordBox_OnIsEnabledChanged;
        }

        private void OnNetworkSharePathTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            // The box is focused only when it is empty, so a prefilled path does not grab focus.
            if (NetworkSharePathTextBox.Text.Length == 0)
            {
                NetworkSharePathTextBox.Focus();
            }
        }

        private void OnKeyBoardFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
        {
            lastInputElementWithFocus = e.NewFocus;
        }

        private void PasswordBox_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true only when the control becomes enabled, so disabling it never moves
            // focus.
            if ((bool)e.NewValue && lastInputElementWithFocus != null)
            {
                lastInputElementWithFocus.Focus();
            }
        }
    }
}
