namespace CameraCompanion.Components.Recordings.FrameByFrame
{
    /// <summary>
    /// The frames around the playback position, one at a time, with the frames a few steps before and after it.
    /// </summary>
    public partial class FrameByFrameControl
    {
        public FrameByFrameControl()
        {
            InitializeComponent();
        }
    }
}
