namespace CameraCompanion.Components.MotionDetection.Vmd
{
    /// <summary>
    /// Interaction logic for VmdCameraControl.xaml
    /// </summary>
    public partial class VmdCameraControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VmdCameraControl"/> class.
        /// </summary>
        public VmdCameraControl()
        {
            // Loads the XAML-defined layout; named elements from the markup are not usable before
            // this runs.
            this.InitializeComponent();
        }
    }
}
