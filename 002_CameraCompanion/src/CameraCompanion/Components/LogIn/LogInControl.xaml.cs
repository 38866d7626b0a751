/*
 * Code-behind for the login control that keeps keyboard focus on the password box and selects its
 * contents whenever it gains focus. It copies each password change into the view model held in
 * DataContext. When the site-selection Enter command runs, it invokes the login button's command
 * if remember-me is checked, and otherwise moves focus to the password box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Components.LogIn
{
    public partial class LogInControl : UserControl
    {
        public LogInControl()
        {
            this.InitializeComponent();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Focus();
            // The visibility handler is attached here and detached in OnUnloaded, so it refocuses
            // the box each time it becomes visible again but stops firing once the control is
            // unloaded.
            this.PasswordBox.IsVisibleChanged += PasswordBoxVisibilityChanged;
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.PasswordBox.IsVisibleChanged -= PasswordBoxVisibilityChanged;
        }

        void PasswordBoxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue carries the new IsVisible value, so focus is taken only when the box
            // becomes visible, not when it hides.
            if ((Boolean)e.NewValue)
            {
                PasswordBox.Focus();
            }
        }

        private void PasswordBoxGotFocus(object sender, RoutedEventArgs e)
        {
            ((PasswordBox)sender).SelectAll();
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so it is copied
        /// by hand; the cast throws if DataContext holds any other type.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((CameraCompanion.LogIn.LogInControlViewModel)DataContext).Password = PasswordBox.Password;
        }

        private void ExecuteSiteSelectionEnter(object sender, ExecutedRoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state is treated like
            // unchecked.
            if (RememberMeCheckBox.IsChecked == true)
            {
                LogInButton.Command.Execute(null);
            }
            else
            {
                PasswordBox.Focus();
            }
        }
    }
}
