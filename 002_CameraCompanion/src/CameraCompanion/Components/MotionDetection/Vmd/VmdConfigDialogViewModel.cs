/*
 * Backs the rectangle-based motion detection dialog. It loads a MotionDetectionSettings into a
 * rectangle overlay and a sensitivity choice, and turns the edited state back into a new
 * MotionDetectionSettings each time its getter is read. The constructor builds a live camera view
 * model through the supplied factory with alarm subscription off, pushes the settings' windows
 * into the overlay, and sets the exclude-area toggle from whether the stored exclude window is
 * empty. The toggle and the overlay share state: the flag drives the exclude rectangle's
 * visibility, and the settings getter reads the exclude rectangle only while the flag is set.
 */
namespace CameraCompanion.Components.MotionDetection.Vmd
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Components.Help;
    using CameraCompanion.Components.MotionDetection.Vmd.RectangleOverlay;
    using CameraCompanion.Components.LiveView;
    using CameraCompanion.Controls;
    using CameraCompanion.Properties;
    using Services.Components.MotionDetection.Vmd;

    public class VmdConfigDialogViewModel : HelpEnabledDialogViewModelBase, IVmdConfigDialogViewModel
    {
        private readonly IRectangleOverlayControlViewModel rectangleOverlayControlViewModel;
        private readonly IVmdCameraControlViewModel vmdCameraControlViewModel;

        public VmdConfigDialogViewModel(MotionDetectionSettings settings, IHelpService helpService, IRectangleOverlayControlViewModel rectangleOverlayControlViewModel, Func<CameraControlViewModelParameters, IVmdCameraControlViewModel> provider) : base(HelpId.VmdDialog, helpService)
        {
            this.rectangleOverlayControlViewModel = rectangleOverlayControlViewModel;
            vmdCameraControlViewModel = provider(new CameraControlViewModelParameters(settings.Camera, isSubscribeToAlarms: false));
            rectangleOverlayControlViewModel.UpdateMotionDetectionWindows(settings);
            // This must come after the overlay field is assigned, because the setter reaches
            // through RectangleOverlayControlViewModel to change the exclude rectangle's
            // visibility. A stored exclude window equal to Rectangle.Empty leaves the exclude area
            // hidden.
            IsExcludeAreaVisible = settings.ExcludeWindow != Rectangle.Empty;

            // The dictionary is created before PopulateSensitivityList runs, since that method
            // adds its entries into it.
            VideoMotionSensitivities = new Dictionary<MotionDetectionSensitivity, string>();
            PopulateSensitivityList(settings.Sensitivity);
        }

        public IVmdCameraControlViewModel VmdCameraControlViewModel => this.vmdCameraControlViewModel;

        public IRectangleOverlayControlViewModel RectangleOverlayControlViewModel => rectangleOverlayControlViewModel;
        
        public Dictionary<MotionDetectionSensitivity, string> VideoMotionSensitivities
        {
            get => Get<Dictionary<MotionDetectionSensitivity, string>>();
            private set => Set(value);
        }

        public KeyValuePair<MotionDetectionSensitivity, string> SelectedVideoMotionSensitivity
        {
            get => Get<KeyValuePair<MotionDetectionSensitivity, string>>();
            set => Set(value);
        }

        public bool IsExcludeAreaVisible
        {
            get => Get<bool>();
            set
            {
                Set(value);
                // Visible maps to Visibility.Visible and hidden maps to Collapsed, so a hidden
                // exclude rectangle takes no layout space in the overlay.
                RectangleOverlayControlViewModel.ExcludeAreaViewModel.RectangleVisibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public MotionDetectionSettings MotionDetectionSettings
        {
            get
            {
                // While the exclude area is hidden, Rectangle.Empty is returned for it. The
                // constructor reads that value back as hidden, so settings saved with the toggle
                // off reopen with the toggle off.
                var excludeArea = Rectangle.Empty;
                if (IsExcludeAreaVisible)
                    excludeArea = RectangleMath.TransformToCameraCoordinates(
                        RectangleOverlayControlViewModel.ExcludeAreaViewModel.Left,
                        RectangleOverlayControlViewModel.ExcludeAreaViewModel.Top,
                        RectangleOverlayControlViewModel.ExcludeAreaViewModel.Height,
                        RectangleOverlayControlViewModel.ExcludeAreaViewModel.Width,
                        RectangleOverlayControlViewModel.Width,
                        RectangleOverlayControlViewModel.Height);
                // The include rectangle is always converted. Both conversions pass the rectangle's
                // position and size together with the overlay's current width and height, so the
                // result depends on the overlay's size at the moment the getter is read.
                var includeArea = RectangleMath.TransformToCameraCoordinates(
                    RectangleOverlayControlViewModel.IncludeAreaViewModel.Left,
                    RectangleOverlayControlViewModel.IncludeAreaViewModel.Top,
                    RectangleOverlayControlViewModel.IncludeAreaViewModel.Height,
                    RectangleOverlayControlViewModel.IncludeAreaViewModel.Width,
                    RectangleOverlayControlViewModel.Width,
                    RectangleOverlayControlViewModel.Height);

                // Only the key of the selected pair is stored as the sensitivity; its display
                // string is dropped.
                return new MotionDetectionSettings(includeArea, excludeArea, SelectedVideoMotionSensitivity.Key);
            }
        }

        /// <summary>
        /// Fills the list with the four fixed levels and preselects the entry that matches the
        /// given value.
        /// </summary>
        private void PopulateSensitivityList(MotionDetectionSensitivity sensitivity)
        {
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.Low, Resources.MotionSensitivity_Low);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.Medium, Resources.MotionSensitivity_Medium);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.High, Resources.MotionSensitivity_High);
            VideoMotionSensitivities.Add(MotionDetectionSensitivity.VeryHigh, Resources.MotionSensitivity_VeryHigh);

            // Custom is listed only when it is the current value, so a camera already on a custom
            // setting keeps it selectable, while other cameras cannot choose it.
            if (sensitivity == MotionDetectionSensitivity.Custom)
                VideoMotionSensitivities.Add(sensitivity, Resources.MotionSensitivity_Custom);

            // First throws if no key matches the given sensitivity, so every value that reaches
            // this point must be one of the listed levels or Custom.
            SelectedVideoMotionSensitivity = VideoMotionSensitivities.First(k => k.Key == sensitivity);
        }
    }
}
