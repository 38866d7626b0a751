namespace CameraCompanion.Components.Media.Audio
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for VolumeIndicatorControl.xaml
    /// </summary>
    public partial class VolumeIndicatorControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeIndicatorControl"/> class.
        /// </summary>
        public VolumeIndicatorControl()
        {
            // Loads the markup from the paired XAML file.
            InitializeComponent();
        }
    }
}
