namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for RemoveCameraDialog.xaml
    /// </summary>
    internal partial class RemoveCameraDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveCameraDialog"/> class.
        /// </summary>
        public RemoveCameraDialog()
        {
            // Builds the layout defined in RemoveCameraDialog.xaml; the dialog adds no behaviour
            // in code.
            InitializeComponent();
        }
    }
}
