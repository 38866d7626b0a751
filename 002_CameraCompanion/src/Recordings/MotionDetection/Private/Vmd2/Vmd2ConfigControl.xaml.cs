namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Windows.Controls;


    /// <summary>
    ///     Interaction logic for Vmd2ConfigControl.xaml
    /// </summary>
    internal partial class Vmd2ConfigControl : UserControl
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Vmd2ConfigControl" /> class.
        /// </summary>
        public Vmd2ConfigControl()
        {
            // This loads the XAML content and must run before any named element of the control is
            // used.
            this.InitializeComponent();
        }
    }
}
