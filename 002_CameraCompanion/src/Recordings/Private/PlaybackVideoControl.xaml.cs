using System.Windows.Controls;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// The video of a recording: the video control bound to its <see cref="PlaybackVideoControlViewModel"/>.
    /// </summary>
    public partial class PlaybackVideoControl : UserControl
    {
        public PlaybackVideoControl()
        {
            InitializeComponent();
        }
    }
}
