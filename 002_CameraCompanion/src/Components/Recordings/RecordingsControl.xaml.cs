/*
 * Exposes two elements of the embedded main playback control as dependency properties, MainVideo
 * and StatusControl, that bindings can read. StatusControl is copied once in the constructor,
 * while MainVideo follows the playback content control: on Loaded a value-changed handler is
 * attached to its Content property. Each change walks two nested ContentPresenters, forces their
 * templates to apply, and looks up the named PlaybackVideoControl produced by the DataTemplate
 * keyed on PlaybackVideoControlViewModel. Unloaded detaches the handler through the descriptor
 * that Loaded stored, so Loaded must have run first. A stylus hold or two-finger tap opens the
 * playback control's context menu.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace CameraCompanion.Components.Recordings
{
    public partial class RecordingsControl
    {
        /// <summary>
        /// Both properties are registered without metadata, so they default to null and have no
        /// change callbacks.
        /// </summary>
        public static readonly DependencyProperty MainVideoProperty = DependencyProperty.Register("MainVideo", typeof (FrameworkElement), typeof (RecordingsControl));
        public static readonly DependencyProperty StatusControlProperty = DependencyProperty.Register("StatusControl", typeof (FrameworkElement), typeof (RecordingsControl));

        /// <summary>
        /// Set in the Loaded handler and reused in the Unloaded handler so the same handler is
        /// removed from the same property.
        /// </summary>
        private DependencyPropertyDescriptor descriptor;

        public RecordingsControl()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent because MainPlaybackControl is created by it; later
            // changes to the inner StatusControl are not picked up here.
            this.StatusControl = this.MainPlaybackControl.StatusControl;
        }

        public FrameworkElement MainVideo
        {
            get { return (FrameworkElement) this.GetValue(MainVideoProperty); }
            set { this.SetValue(MainVideoProperty, value); }
        }

        public FrameworkElement StatusControl
        {
            get { return (FrameworkElement) this.GetValue(StatusControlProperty); }
            set { this.SetValue(StatusControlProperty, value); }
        }

        private void ContentChanged(object sender, EventArgs e)
        {
            var control = (ContentControl) sender;
            // Empty content clears MainVideo so nothing keeps pointing at a video element that has
            // been removed.
            if (!control.HasContent)
            {
                this.MainVideo = null;
                return;
            }

            var dataTemplateKey = new DataTemplateKey(typeof (PlaybackVideoControlViewModel));
            var contentTemplate = this.MainPlaybackControl.FindResource(dataTemplateKey) as DataTemplate;
            // The template lookup and the visual child search can both fail before the tree is
            // built, and then the handler leaves MainVideo unchanged.
            var presenter = VisualTreeHelper.GetChild(control, 0) as ContentPresenter;
            if ((presenter == null) || (contentTemplate == null))
            {
                return;
            }

            // Forcing the template builds the presenter's visual children now, so the next
            // GetChild call can find the inner presenter.
            presenter.ApplyTemplate();

            var presenterPresenter = VisualTreeHelper.GetChild(presenter, 0) as ContentPresenter;
            if (presenterPresenter == null)
            {
                return;
            }

            presenterPresenter.ApplyTemplate();

            // FindName resolves the element inside the template instance whose templated parent is
            // the inner presenter.
            var playbackVideoControl = contentTemplate.FindName("PlaybackVideoControl", presenterPresenter) as PlaybackVideoControl;
            if (playbackVideoControl != null)
            {
                this.MainVideo = playbackVideoControl.VideoControl;
            }
        }

        private void RecordingsControlLoaded(object sender, RoutedEventArgs e)
        {
            // The Content property descriptor lets a plain handler observe changes on a control
            // that raises no dedicated content-changed event.
            this.descriptor = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl));
            this.descriptor.AddValueChanged(this.MainPlaybackControl.PlaybackContentControl, this.ContentChanged);
        }

        private void RecordingsControlUnloaded(object sender, RoutedEventArgs e)
        {
            this.descriptor.RemoveValueChanged(this.MainPlaybackControl.PlaybackContentControl, this.ContentChanged);
        }

        // Workaround until we can disable the touch on tablet mode (actually it disables the hide context menu on if the user clicks outside.)
        private void SystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            // Only these two gestures open the menu; the menu is anchored to the playback control
            // before it is shown.
            if (e.SystemGesture == System.Windows.Input.SystemGesture.HoldEnter || e.SystemGesture == System.Windows.Input.SystemGesture.TwoFingerTap)
            {
                this.MainPlaybackControl.ContextMenu.PlacementTarget = this.MainPlaybackControl;
                this.MainPlaybackControl.ContextMenu.IsOpen = true;
            }
        }
    }
}
