/*
 * Code-behind for the recordings view. It exposes two inner elements of the playback control as
 * dependency properties. StatusControl is copied once in the constructor. MainVideo is kept
 * current: Loaded subscribes to Content changes of the playback content control, ContentChanged
 * digs the video element out of the generated template after each change, and Unloaded removes
 * that subscription. Press-and-hold and two-finger-tap gestures open the playback control's
 * context menu.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CameraCompanion.Recordings.Private;
using CameraCompanion.Recordings.Thumbnails;

namespace CameraCompanion.Recordings
{
    /// <summary>
    /// Interaction logic for RecordingsControl.xaml.
    /// </summary>
    public partial class RecordingsControl
    {
        public static readonly DependencyProperty MainVideoProperty =
            DependencyProperty.Register("MainVideo", typeof(FrameworkElement), typeof(RecordingsControl));

        public static readonly DependencyProperty StatusControlProperty =
            DependencyProperty.Register("StatusControl", typeof(FrameworkElement), typeof(RecordingsControl));

        public RecordingsControl()
        {
            InitializeComponent();

            // InitializeComponent must run first, because MainPlaybackControl is a named XAML
            // element that only exists afterwards. This is a one-time copy, so a later change of
            // MainPlaybackControl.StatusControl is not reflected here.
            this.StatusControl = MainPlaybackControl.StatusControl;
        }

        public FrameworkElement MainVideo
        {
            get { return (FrameworkElement)GetValue(MainVideoProperty); }
            set { SetValue(MainVideoProperty, value); }
        }

        public FrameworkElement StatusControl
        {
            get { return (FrameworkElement)GetValue(StatusControlProperty); }
            set { SetValue(StatusControlProperty, value); }
        }

        /// <summary>
        /// Retrieves the content that is loaded into <see cref="PlaybackControl"/>, which is a
        /// <see cref="PlaybackVideoControl"/>, to make it accesible.
        /// </summary>
        private void ContentChanged(object sender, System.EventArgs e)
        {
            var contentControl = (ContentControl)sender;

            // Empty content clears MainVideo, so no element from earlier content stays exposed.
            if (!contentControl.HasContent)
            {
                this.MainVideo = null;
                return;
            }

            // We need ContentPresenter -> ContentPresenter -> PlaybackVideoControl
            // To iterate down to it.

            // 1) Find the DataTemplate for our view model:
            var presenterKey = new DataTemplateKey(typeof(PlaybackVideoControlViewModel));
            var presenterDataTemplate = this.MainPlaybackControl.FindResource(presenterKey) as DataTemplate;

            // 2) Find the first ContentPresenter: 
            var contentPresenter = VisualTreeHelper.GetChild(contentControl, 0) as ContentPresenter;
            // If either lookup fails, MainVideo keeps whatever value it had before.
            if (contentPresenter == null || presenterDataTemplate == null)
            {
                return;
            }

            // ApplyTemplate builds the presenter's visual child now instead of on the next layout
            // pass, so the GetChild call below can find it; the same holds for the second
            // presenter.
            contentPresenter.ApplyTemplate();

            // 3) Find the second ContentPresenter.
            var secondContentPresenter = VisualTreeHelper.GetChild(contentPresenter, 0) as ContentPresenter;
            if (secondContentPresenter == null)
            {
                return;
            }

            secondContentPresenter.ApplyTemplate();

            // 4) Find the PlaybackVideoControl in the template
            var playbackVideoControl = presenterDataTemplate.FindName("PlaybackVideoControl", secondContentPresenter) as PlaybackVideoControl;
            // FindName resolves the element named in the DataTemplate relative to the presenter
            // the template was applied to, which is why the second presenter is passed.
            if (playbackVideoControl != null)
            {
                // 5) At last, we have access to what's inside the control
                this.MainVideo = playbackVideoControl.VideoControl;
            }
        }

        private void RecordingsControlLoaded(object sender, RoutedEventArgs e)
        {
            this.descriptor = DependencyPropertyDescriptor.FromProperty(
                ContentControl.ContentProperty, typeof(ContentControl));

            // ContentControl has no public content-changed event, so the descriptor is used to
            // call ContentChanged on every change of the Content value.
            this.descriptor.AddValueChanged(MainPlaybackControl.PlaybackContentControl, ContentChanged);
        }

        private void RecordingsControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handler added on load, so the descriptor no longer refers to this
            // control.
            this.descriptor.RemoveValueChanged(MainPlaybackControl.PlaybackContentControl, ContentChanged);
        }


        private void SystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            // Lets touch and stylus input open MainPlaybackControl's context menu, placed relative
            // to that control.
            if (e.SystemGesture == System.Windows.Input.SystemGesture.HoldEnter || e.SystemGesture == System.Windows.Input.SystemGesture.TwoFingerTap)
            {
                MainPlaybackControl.ContextMenu.PlacementTarget = MainPlaybackControl;
                MainPlaybackControl.ContextMenu.IsOpen = true; 
            }
        }

        private DependencyPropertyDescriptor descriptor;
    }
}
