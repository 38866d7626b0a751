namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.UIResources.Extensions;
    using DependencyProperties;
    using Validation;
    using WpfKeyboard = CameraCompanion.UIResources.Extensions.WpfKeyboard;

    /// <summary>
    /// A control for editing the names of the cameras and channells.
    /// </summary>
    public partial class EditableTextControl : UserControl
    {
        /// <summary>
        /// Dependency property EditableText.
        /// </summary>
        public static readonly DependencyProperty EditableTextProperty =
            DependencyProperty.Register(
                "EditableText",
                typeof(string),
                typeof(EditableTextControl));

        /// <summary>
        /// A dependency property for an ExecuteCommand.
        /// </summary>
        public static readonly DependencyProperty ExecuteCommandProperty =
            DependencyProperty.Register(
                "ExecuteCommand",
                typeof(ICommand),
                typeof(EditableTextControl));

        /// <summary>
        /// A dependency property for an EscapeCommand.
        /// </summary>
        public static readonly DependencyProperty EscapeCommandProperty =
            DependencyProperty.Register(
                "EscapeCommand",
                typeof(ICommand),
                typeof(EditableTextControl));

        /// <summary>
        /// A dependency property for TextAlignment.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                "TextAlignment",
                typeof(TextAlignment),
                typeof(EditableTextControl));

        /// <summary>
        /// A dependency property for TextBoxAlignment.
        /// </summary>
        public static readonly DependencyProperty TextBoxAlignmentProperty =
            DependencyProperty.Register(
                "TextBoxAlignment",
                typeof(HorizontalAlignment),
                typeof(EditableTextControl));

        /// <summary>
        /// Dependency property DefaultExecuteCommand.
        /// </summary>
        private static readonly DependencyProperty DefaultExecuteCommandProperty =
            DependencyProperty.Register(
                "DefaultExecuteCommand",
                typeof(ICommand),
                typeof(EditableTextControl));

        /// <summary>
        /// Dependency property DefaultEscapeCommand.
        /// </summary>
        private static readonly DependencyProperty DefaultEscapeCommandProperty =
            DependencyProperty.Register(
                "DefaultEscapeCommand",
                typeof(ICommand),
                typeof(EditableTextControl));

        /// <summary>
        /// Represents the IWpfKeyboard.
        /// </summary>
        private static readonly IWpfKeyboard FocusHandler = new WpfKeyboard();

        /// <summary>
        /// A NameStringValidator.
        /// </summary>
        private readonly NameStringValidator validator;

        /// <summary>
        /// A fallback value in case of failed validation.
        /// </summary>
        private string fallBackText;

        /// <summary>
        /// true if escaping is ongoing.
        /// </summary>
        private bool isEscapeOngoing;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditableTextControl"/> class.
        /// </summary>
        public EditableTextControl()
        {
            this.InitializeComponent();

            this.validator = new NameStringValidator();

            // Each control gets its own pair of default commands, wrapping this instance's private
            // actions.
            this.DefaultExecuteCommand = new RelayCommand(this.DefaultExecuteAction);
            this.DefaultEscapeCommand = new RelayCommand(this.DefaultEscapeAction);
        }

        /// <summary>
        /// Gets or sets a value for TextAlignment.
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
        /// Gets or sets a value for EditableText.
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
        /// Gets or sets a value for ExecuteCommand.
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
        /// Gets or sets a value for Escape.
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
        /// Gets or sets a value for TextBoxAlignment.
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
        /// Gets or sets a value for DefaultExecuteCommand.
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
        /// Gets or sets a value for DefaultEscapeCommand.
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
        /// Uses the default implementation to execute text.
        /// </summary>
        private void DefaultExecuteAction()
        {
            Log.Info("ControlEvent - Editing complete");
            // Editing ends by moving focus to the enclosing Control. The text box then loses
            // keyboard focus, and OnIsKeyboardFocusedChanged validates and saves the text.
            Control parent = this.control.TryFindParent<Control>();
            parent.Focus();
        }

        /// <summary>
        /// Uses the default implementation to escape editing.
        /// </summary>
        private void DefaultEscapeAction()
        {
            Log.Info("ControlEvent - Cancel editing");
            // The flag is set before focus is cleared. The focus loss that follows runs
            // UpdateText, which reads the flag and restores the fallback text instead of saving.
            this.isEscapeOngoing = true;
            FocusHandler.ClearFocus();

            // EscapeCommand is optional and runs only after focus has been cleared.
            this.EscapeCommand?.Execute(null);
        }

        /// <summary>
        /// Updates the text.
        /// </summary>
        private void UpdateText()
        {
            // Invalid text and an escape are handled alike: the text reverts to the value captured
            // when focus was gained. The flag is then reset so the next edit saves normally.
            if (!this.validator.Validate(this.EditableText, CultureInfo.InvariantCulture).IsValid || this.isEscapeOngoing)
            {
                this.EditableText = this.fallBackText;
                this.isEscapeOngoing = false;
                return;
            }

            // Unchanged text is not saved, so ExecuteCommand runs only for a valid, changed value.
            if (this.fallBackText == this.EditableText)
            {
                return;
            }

            Log.Info("Saving value - New value: {0}, Fallback value: {1}", this.EditableText, this.fallBackText);

            // ExecuteCommand is optional. Without it, the new text stays in EditableText and
            // nothing else is notified.
            this.ExecuteCommand?.Execute(null);
        }

        /// <summary>
        /// Performs the onMouseDown event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {           
            Log.Info("ControlEvent - Start editing");
            // Clicking the text selects the list item that contains it, so starting an edit also
            // selects that row. Outside a ListBoxItem, nothing is selected.
            var parentClickableControl = (e.OriginalSource as DependencyObject).TryFindParent<ListBoxItem>();
            
            if (parentClickableControl != null)
            {
                parentClickableControl.IsSelected = true;
            }
        }

        /// <summary>
        /// Performs the onMouseScroll event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnMouseScroll(object sender, MouseWheelEventArgs e)
        {
            Log.Info("Mouse scrolled - Perform execute action");
            // A wheel turn ends editing the same way as the default execute action: focus moves
            // away, and the focus-loss handler validates and saves.
            this.DefaultExecuteAction();
        }

        /// <summary>
        /// Performs the onIsKeyboardFocusedChanged event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnIsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isFocused = (bool)e.NewValue;

            var textBox = (TextBox)sender;

            if (isFocused)
            {
                // On focus gain, the current text is kept as the fallback for failed validation or
                // an escape.
                this.control.fallBackText = textBox.Text;
                return;
            }

            // The text box content is copied into EditableText before UpdateText, because
            // UpdateText validates EditableText and may overwrite it with the fallback.
            this.EditableText = textBox.Text;
            this.control.UpdateText();
            // Scrolling back to the start shows the beginning of a long name once editing has
            // ended.
            textBox.ScrollToHome();
        }
    }
}
