/*
 * Code-behind that only loads the control's markup through InitializeComponent.
 */
namespace CameraCompanion.Components.MotionDetection.Vmd.RectangleOverlay
{
    public partial class RectangleOverlayControl
    {
        public RectangleOverlayControl()
        {
            InitializeComponent();
        }
    }
}
