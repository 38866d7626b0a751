/*
 * Code-behind for a log-in view that keeps keyboard focus on the password box. It focuses the box
 * on load, refocuses it whenever it becomes visible again, and selects all its content on focus so
 * typing replaces it. The visibility handler is attached on Loaded and detached on Unloaded, which
 * keeps the pair balanced across repeated loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.LogIn
{
    public partial class LogInControl : UserControl
    {
        public LogInControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Focus();
            PasswordBox.IsVisibleChanged += PasswordBoxVisibilityChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.IsVisibleChanged -= PasswordBoxVisibilityChanged;
        }

        private void PasswordBoxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                PasswordBox.Focus();
            }
        }

        private void PasswordBoxGotFocus(object sender, RoutedEventArgs e)
        {
            ((PasswordBox)sender).SelectAll();
        }

        /// <summary>
        /// Enter in site selection logs in at once only when Remember me is checked. A null or
        /// false check state sends focus to the password box instead.
        /// </summary>
        private void ExecuteSiteSelectionEnter(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (RememberMeCheckBox.IsChecked.HasValue)
            {
                if (RememberMeCheckBox.IsChecked.Value)
                {
                    LogInButton.Command.Execute(null);
                    return;
                }
            }

            PasswordBox.Focus();
        }
    }
}
