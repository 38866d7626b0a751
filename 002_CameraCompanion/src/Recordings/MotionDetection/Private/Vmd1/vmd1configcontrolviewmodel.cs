/*
 * Backs the editing view for a motion detection configuration. It offers the sensitivity choices,
 * tracks whether an exclude area is shown, and hands the starting configuration to the rectangle
 * overlay. Reading VmdConfiguration builds a fresh configuration from the overlay's current state:
 * the include rectangle, and the exclude rectangle when shown, are converted from overlay pixels
 * back to camera coordinates and combined with the selected sensitivity.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private;
using Resx = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class Vmd1ConfigControlViewModel : ViewModelBase, IVmd1ConfigControlViewModel
    {
        private readonly IRectangleOverlayControlViewModel rectangleOverlayControlViewModel;

        public Vmd1ConfigControlViewModel(Vmd1Configuration vmd1Configuration,
            IRectangleOverlayControlViewModel rectangleOverlayControlViewModel)
        {
            this.rectangleOverlayControlViewModel = rectangleOverlayControlViewModel;

            // Must exist before PopulateSensitivityList runs, because that method adds to it.
            VideoMotionSensitivities = new Dictionary<MotionDetectionSensitivity, string>();

            PopulateSensitivityList(vmd1Configuration.Sensitivity);

            // An empty exclude window means there is no exclude area. Through the setter, this
            // also shows or hides the overlay's exclude rectangle.
            IsExcludeAreaVisible = !vmd1Configuration.ExcludeWindow.IsEmpty;

            // This only stores the configuration. The overlay positions its rectangles when it
            // loads.
            rectangleOverlayControlViewModel.UpdateMotionDetectionWindows(vmd1Configuration);
        }

        public IViewModelBase OverlayControlViewModel => rectangleOverlayControlViewModel;

        public Dictionary<MotionDetectionSensitivity, string> VideoMotionSensitivities
        {
            get { return Get<Dictionary<MotionDetectionSensitivity, string>>(); }
            private set { Set(value); }
        }

        public KeyValuePair<MotionDetectionSensitivity, string> SelectedVideoMotionSensitivity
        {
            get { return Get<KeyValuePair<MotionDetectionSensitivity, string>>(); }
            set { Set(value); }
        }

        public bool IsExcludeAreaVisible
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);

                // Visibility only affects drawing, since a hidden rectangle's Geometry is null.
                // The flag itself decides whether VmdConfiguration converts the exclude area.
                rectangleOverlayControlViewModel.ExcludeAreaViewModel.RectangleVisibility = value
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }
        }

        public ICommand RemoveSelectedPointCommand => null;

        public IVmdConfiguration VmdConfiguration
        {
            get
            {
                // Stays empty when the exclude area is off. That is how the configuration records
                // that there is none, and how the constructor reads it back.
                var excludeArea = new Rectangle();
                if (IsExcludeAreaVisible)
                {
                    // The argument order is left, top, height, width, then overlay width and
                    // height. For a 100-by-50 area at left 200 and top 100 in a 400-by-200
                    // overlay, the result is (4999, 4999, 2499, 2499).
                    excludeArea = RectangleMath.TransformToCameraCoordinates(
                        rectangleOverlayControlViewModel.ExcludeAreaViewModel.Left,
                        rectangleOverlayControlViewModel.ExcludeAreaViewModel.Top,
                        rectangleOverlayControlViewModel.ExcludeAreaViewModel.Height,
                        rectangleOverlayControlViewModel.ExcludeAreaViewModel.Width,
                        rectangleOverlayControlViewModel.Width, rectangleOverlayControlViewModel.Height);
                }
                var includeArea = RectangleMath.TransformToCameraCoordinates(
                        rectangleOverlayControlViewModel.IncludeAreaViewModel.Left,
                        rectangleOverlayControlViewModel.IncludeAreaViewModel.Top,
                        rectangleOverlayControlViewModel.IncludeAreaViewModel.Height,
                        rectangleOverlayControlViewModel.IncludeAreaViewModel.Width,
                        rectangleOverlayControlViewModel.Width, rectangleOverlayControlViewModel.Height);
                return new Vmd1Configuration(includeArea, excludeArea, SelectedVideoMotionSensitivity.Key);
            }
        }

        /// <summary>
        /// The four named levels are always added. Custom is added only when the current setting is
        /// Custom, so it is offered just for configurations that already use it.
        /// </summary>
        private void PopulateSensitivityList(MotionDetectionSensitivity sensitivity)
        {
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.Low, Resx.MotionSensitivity_Low);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.Medium, Resx.MotionSensitivity_Medium);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.High, Resx.MotionSensitivity_High);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.VeryHigh, Resx.MotionSensitivity_VeryHigh);

            if (sensitivity == MotionDetectionSensitivity.Custom)
            {
                VideoMotionSensitivities.Add(sensitivity, Resx.MotionSensitivity_Custom);
            }

            // A match exists for Low, Medium, High, VeryHigh and Custom. Any other value would
            // make First throw.
            SelectedVideoMotionSensitivity = VideoMotionSensitivities.First(k => k.Key == sensitivity);
        }
    }
}
