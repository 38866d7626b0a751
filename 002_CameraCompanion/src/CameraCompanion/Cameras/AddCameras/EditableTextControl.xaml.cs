using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Common.UI.ValidationRules;

namespace CameraCompanion.Cameras.AddCameras
{
    using Telvonex.Core.Logging;

    /// <summary>
    /// Interaction logic for a TextControl where it is possible to toggle between
    /// editable and non-editable sate to enable usage inside a list.
    /// </summary>
    internal partial class EditableTextControl : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="EditableText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditableTextProperty = DependencyProperty.Register(
            "EditableText", typeof(string), typeof(EditableTextControl));

        /// <summary>
        /// Identifies the <see cref="ExecuteCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExecuteCommandProperty = DependencyProperty.Register(
            "ExecuteCommand", typeof(ICommand), typeof(EditableTextControl));

        /// <summary>
        /// Identifies the <see cref="EscapeCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EscapeCommandProperty = DependencyProperty.Register(
            "EscapeCommand", typeof(ICommand), typeof(EditableTextControl));

        /// <summary>
        /// Identifies the <see cref="TextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            "TextAlignment", typeof(TextAlignment), typeof(EditableTextControl));

        /// <summary>
        /// Identifies the <see cref="TextBoxAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextBoxAlignmentProperty = DependencyProperty.Register(
            "TextBoxAlignment", typeof(HorizontalAlignment), typeof(EditableTextControl));

        /// <summary>
        /// Identifies the <see cref="DefaultExecuteCommand"/> dependency property.
        /// </summary>
        private static readonly DependencyProperty DefaultExecuteCommandProperty = DependencyProperty.Register(
            "DefaultExecuteCommand", typeof(ICommand), typeof(EditableTextControl));

        /// <summary>
        /// Identifies the <see cref="DefaultEscapeCommand"/> dependency property.
        /// </summary>
        private static readonly DependencyProperty DefaultEscapeCommandProperty = DependencyProperty.Register(
            "DefaultEscapeCommand", typeof(ICommand), typeof(EditableTextControl));

        /// <summary>
        /// Property for the wpf keyboard.
        /// </summary>
        private static readonly IWpfKeyboard FocusHandler = new WpfKeyboard();

        /// <summary>
        /// Camera name validator.
        /// </summary>
        private readonly CameraNameValidator validator;

        /// <summary>
        /// A fall back text to the original property text.
        /// </summary>
        private string fallBackText;

        /// <summary>
        /// A value indicating if the escape key was pressed.
        /// </summary>
        private bool isEscapeOngoing;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditableTextControl"/> class.
        /// </summary>
        public EditableTextControl()
        {
            this.InitializeComponent();

            this.validator = new CameraNameValidator();

            // Initialize default commands
            this.DefaultExecuteCommand = new RelayCommand(this.DefaultExecuteAction);
            // Created per instance, so each control's default commands act on that control's own
            // text and flags.
            this.DefaultEscapeCommand = new RelayCommand(this.DefaultEscapeAction);
        }

        /// <summary>
        /// Gets or sets the <see cref="TextAlignment"/>.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)this.GetValue(TextAlignmentProperty);
            }

            set
            {
                this.SetValue(TextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EditableText"/>.
        /// </summary>
        public string EditableText
        {
            get
            {
                return (string)this.GetValue(EditableTextProperty);
            }

            set
            {
                this.SetValue(EditableTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ExecuteCommand"/>.
        /// </summary>
        public ICommand ExecuteCommand
        {
            get
            {
                return (ICommand)this.GetValue(ExecuteCommandProperty);
            }

            set
            {
                this.SetValue(ExecuteCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EscapeCommand"/>.
        /// </summary>
        public ICommand EscapeCommand
        {
            get
            {
                return (ICommand)this.GetValue(EscapeCommandProperty);
            }

            set
            {
                this.SetValue(EscapeCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="HorizontalAlignment"/>.
        /// </summary>
        public HorizontalAlignment TextBoxAlignment
        {
            get
            {
                return (HorizontalAlignment)this.GetValue(TextBoxAlignmentProperty);
            }

            set
            {
                this.SetValue(TextBoxAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DefaultExecuteCommand"/>.
        /// </summary>
        private ICommand DefaultExecuteCommand
        {
            get
            {
                return (ICommand)this.GetValue(DefaultExecuteCommandProperty);
            }

            set
            {
                this.SetValue(DefaultExecuteCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DefaultEscapeCommand"/>.
        /// </summary>
        private ICommand DefaultEscapeCommand
        {
            get
            {
                return (ICommand)this.GetValue(DefaultEscapeCommandProperty);
            }

            set
            {
                this.SetValue(DefaultEscapeCommandProperty, value);
            }
        }

        /// <summary>
        /// Used when changing back to not being editable.
        /// </summary>
        private void DefaultExecuteAction()
        {
            Log.Info("ControlEvent - Editing complete");
            control.TryFindParent<Control>().Focus();
        }

        /// <summary>
        /// Default escape action when canceling editing
        /// Resets the string to the text before editing.
        /// </summary>
        private void DefaultEscapeAction()
        {
            Log.Info("ControlEvent - Cancel editing");
            // Set before focus is cleared, because losing focus runs UpdateText. UpdateText checks
            // this flag to restore the pre-edit text instead of saving the typed value.
            this.isEscapeOngoing = true;
            FocusHandler.ClearFocus();

            // EscapeCommand is optional. Without it, cancelling only restores the local text.
            if (this.EscapeCommand == null)
            {
                return;
            }

            this.EscapeCommand.Execute(null);
        }

        /// <summary>
        /// Responsible for updating the text when the textbox 
        /// changes to a non-editable state.
        /// </summary>
        private void UpdateText()
        {
            // Culture is fixed to invariant, so acceptance of a name does not depend on the user's
            // locale.
            var result = this.validator.Validate(this.EditableText, CultureInfo.InvariantCulture);
            // Both invalid input and a cancelled edit roll back to the text captured when focus
            // was gained.
            if (!result.IsValid || this.isEscapeOngoing)
            {
                this.EditableText = this.fallBackText;
                // Cleared only on this path, so the next edit is saved normally rather than
                // treated as cancelled.
                this.isEscapeOngoing = false;
                return;
            }

            // Unchanged text skips the log and ExecuteCommand entirely.
            if (this.fallBackText == this.EditableText)
            {
                return;
            }

            Log.Info("Saving value - New value: {0}, Fallback value: {1}", this.EditableText, this.fallBackText);

            // Without a bound ExecuteCommand, the new text stays in EditableText but nothing else
            // is invoked.
            if (this.ExecuteCommand == null)
            {
                return;
            }

            this.ExecuteCommand.Execute(null);
        }

        /// <summary>
        /// Focus event when the user clicks on the tex control.
        /// Needed since there is no button which can be tapped.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Log.Info("ControlEvent - Start editing");
            // Clicking the text selects the enclosing list row. Outside a ListBox nothing is
            // selected.
            var listBoxItem = (e.OriginalSource as DependencyObject).TryFindParent<ListBoxItem>();
            if (listBoxItem != null)
            {
                listBoxItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Scroll event for saving when scrolling past text control.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        private void OnMouseScroll(object sender, MouseWheelEventArgs e)
        {
            Log.Info("Mouse scrolled - Perform execute action");
            // Scrolling ends editing the same way as executing. The focus loss that follows runs
            // the save path in UpdateText.
            this.DefaultExecuteAction();
        }

        /// <summary>
        /// Handles the focus change on the textbox, switching between editable and read only mode.
        /// </summary>
        /// <param name="sender">The event sender, always a <see cref="TextBox"/></param>
        /// <param name="e">Event argument</param>
        private void OnIsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For IsKeyboardFocusedChanged the new value is always a bool: true when editing
            // starts, false when it ends.
            var isFocusedInput = (bool)e.NewValue;
            var textBox = (TextBox)sender;
            if (isFocusedInput)
            {
                // Snapshot taken when editing starts. UpdateText uses it as the value to restore
                // on an invalid or cancelled edit, and to detect that nothing changed.
                control.fallBackText = textBox.Text;
            }
            else
            {
                // Copy the box text into EditableText first, because UpdateText validates and
                // saves EditableText, not the TextBox. Reversing these two lines would validate
                // stale text.
                this.EditableText = textBox.Text;
                control.UpdateText();
                // Returns the caret to the start, so a long name shows its beginning once it is no
                // longer edited.
                textBox.ScrollToHome();
            }
        }
    }
}
