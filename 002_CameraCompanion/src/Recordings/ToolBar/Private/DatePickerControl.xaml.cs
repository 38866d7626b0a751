/*
 * Code-behind for a date picker. It commits the chosen date and moves focus to the picker's button
 * when the calendar closes, and it toggles the calendar with Ctrl+D through the global keyboard
 * service while loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Common.DependencyInjection;
using Common.KeyboardManagement;
// ReSharper disable InconsistentNaming

namespace CameraCompanion.Recordings.ToolBar.Private
{
    /// <summary>
    /// Interaction logic for DatePickerControl.xaml
    /// </summary>
    internal partial class DatePickerControl
    {
        private const string DatePickerButtonName = "PART_Button";
        private readonly KeyGesture toggleCalendarKeyGesture = new KeyGesture(Key.D, ModifierKeys.Control);
        
        public DatePickerControl()
        {
            InitializeComponent();
        }

        private void DatePicker_HandleCalendarClosed(object sender, RoutedEventArgs e)
        {
            var datePicker = (DatePicker)sender;
            // Pushes SelectedDate to the bound source explicitly as soon as the calendar closes.
            UpdateSelectedDateBindingSource(datePicker);

            // PART_Button is the picker's template button; focusing it keeps keyboard focus on the
            // picker after the popup closes. TryFindChild can return null, which is checked.
            var datePickerButton = datePicker.TryFindChild<Button>(DatePickerButtonName);
            if (datePickerButton != null)
            {
                datePickerButton.Focus();
            }
        }

        private static void UpdateSelectedDateBindingSource(FrameworkElement datePicker)
        {
            var bindingExpression = datePicker.GetBindingExpression(DatePicker.SelectedDateProperty);
            if (bindingExpression != null) bindingExpression.UpdateSource();
        }

        private void DatePicker_HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The listener is registered on load and removed on unload with the same KeyGesture
            // instance, so each loaded control holds one Ctrl+D registration.
            ServiceResolver.Resolve<IGlobalKeyboardService>().RegisterKeyListener(
                toggleCalendarKeyGesture,
                () =>
                {
                    this.DatePicker.IsDropDownOpen = !this.DatePicker.IsDropDownOpen;
                    return true;
                });
        }

        private void DatePicker_HandleUnloaded(object sender, RoutedEventArgs e)
        {
            ServiceResolver.Resolve<IGlobalKeyboardService>().UnregisterKeyListener(toggleCalendarKeyGesture);
        }
    }
}
