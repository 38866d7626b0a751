/*
 * Code-behind for a slider that exposes a command which sets the slider's Value from the command
 * parameter. Any command source bound to SetValueCommand can use it to jump to a preset value.
 */
namespace CameraCompanion.Components.Recordings.ToolBar
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// Interaction logic for SpeedSlider.xaml
    /// </summary>
    public partial class SpeedSlider
    {
        public SpeedSlider()
        {
            // The command is stored as a local value of the dependency property below.
            this.SetValueCommand = new RelayCommand(this.SetValue);
            this.InitializeComponent();
        }

        public ICommand SetValueCommand
        {
            get
            {
                return (ICommand)this.GetValue(SetValueCommandProperty);
            }

            set
            {
                this.SetValue(SetValueCommandProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so its default is null until the constructor assigns the
        /// command.
        /// </summary>
        public static readonly DependencyProperty SetValueCommandProperty = DependencyProperty.Register(
            "SetValueCommand",
            typeof(ICommand),
            typeof(SpeedSlider));

        private void SetValue(object parameter)
        {
            int intValue;
            // The parameter is parsed through ToString, so a boxed int and the text "4" both set
            // Value to 4; non-integer text such as "0.5" fails the parse and leaves Value
            // unchanged.
            if (int.TryParse(parameter.ToString(), out intValue))
            {
                this.Value = intValue;
            }
        }
    }
}
