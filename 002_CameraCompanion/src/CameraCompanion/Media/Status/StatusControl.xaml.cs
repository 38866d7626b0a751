namespace CameraCompanion.Media.Status
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StatusControl.xaml.
    /// </summary>
    public partial class StatusControl : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusControl"/> class.
        /// </summary>
        public StatusControl()
        {
            // InitializeComponent loads the XAML, and named elements stay null until it runs.
            this.InitializeComponent();
        }

        #endregion
    }
}
