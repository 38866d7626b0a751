/*
 * Keeps an include rectangle and an exclude rectangle in step with the size of the overlay that
 * displays them. UpdateMotionDetectionWindows only stores a configuration. The rectangles are
 * placed from it in OnLoaded, using the overlay's Height and Width at that moment, so the
 * configuration must arrive before loading. After that, each size change rescales both rectangles
 * by the relative change, which keeps them at the same proportional place.
 */
using System;
using System.Drawing;
using System.Windows;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private
{
    internal class RectangleOverlayControlViewModel : ViewModelBase,
        IRectangleOverlayControlViewModel
    {
        private readonly IRectangleControlViewModel includeAreaViewModel;
        private readonly IRectangleControlViewModel excludeAreaViewModel;
        /// <summary>
        /// Fallback exclude area in camera coordinates, used when the configuration's exclude
        /// window is empty. Through TransformToComputerWindowCoordinates, the left and top become
        /// 2500/9999, about a quarter of the overlay, and the width and height become about half.
        /// </summary>
        private readonly Rectangle defaultExcludeArea = new Rectangle(2500, 2500, 5000, 5000);

        private Vmd1Configuration vmd1Configuration;

        /// <summary>
        /// The provider is called twice so each area gets its own rectangle view model. Starting at
        /// 1 by 1 keeps the old size nonzero, so later size changes go through the scaling path.
        /// Rectangles still at zero stay at zero when scaled.
        /// </summary>
        public RectangleOverlayControlViewModel(Func<IRectangleControlViewModel> rectangleViewModelProvider)
        {
            includeAreaViewModel = rectangleViewModelProvider.Invoke();
            excludeAreaViewModel = rectangleViewModelProvider.Invoke();
            Height = 1;
            Width = 1;
        }

        public IRectangleControlViewModel IncludeAreaViewModel => includeAreaViewModel;
        public IRectangleControlViewModel ExcludeAreaViewModel => excludeAreaViewModel;

        public double Height
        {
            get { return Get<double>(); }
            set
            {
                // A zero height is ignored entirely. This keeps the stored height nonzero, which
                // keeps the division below defined.
                if (value != 0)
                {
                    if (value != Height && Height != 0)
                    {
                        // Passes the relative change in height. Growing from 200 to 300 gives (300
                        // - 200) / 200 = 0.5, so a rectangle 40 high becomes 60 and its top scales
                        // the same way. The width factor is 0, so widths stay as they are.
                        includeAreaViewModel.Scale(0, (value - Height) / Height);
                        excludeAreaViewModel.Scale(0, (value - Height) / Height);
                    }

                    Set(value);
                }
            }
        }

        public double Width
        {
            get { return Get<double>(); }
            set
            {
                // Same rules as Height, applied to the horizontal axis.
                if (value != 0)
                {
                    if (value != Width && Width != 0)
                    {
                        includeAreaViewModel.Scale((value - Width) / Width, 0);
                        excludeAreaViewModel.Scale((value - Width) / Width, 0);
                    }

                    Set(value);
                }
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Without a stored configuration, the rectangles keep whatever position they already
            // have.
            if (vmd1Configuration != null)
            {
                InitializeDetectionAreas();
            }
        }

        public void UpdateMotionDetectionWindows(Vmd1Configuration settings)
        {
            vmd1Configuration = settings;
        }

        /// <summary>
        /// Maps camera-coordinate windows onto the overlay's current pixel size. For a 400-wide
        /// overlay, an include window with left 0 and right 9999 spans the full 400.
        /// </summary>
        private void InitializeDetectionAreas()
        {
            var includeArea =
                RectangleMath.TransformToComputerWindowCoordinates(vmd1Configuration.IncludeWindow, Height,
                    Width);

            includeAreaViewModel.Left = includeArea.X;
            includeAreaViewModel.Top = includeArea.Y;
            includeAreaViewModel.Width = includeArea.Width;
            includeAreaViewModel.Height = includeArea.Height;

            // An empty exclude window means none is configured. The default block is placed
            // instead, so a hidden exclude rectangle still has a position when it is made visible.
            if (vmd1Configuration.ExcludeWindow != Rectangle.Empty)
            {
                var excludeArea = RectangleMath.TransformToComputerWindowCoordinates(vmd1Configuration.ExcludeWindow,
                    Height, Width);

                excludeAreaViewModel.Left = excludeArea.X;
                excludeAreaViewModel.Top = excludeArea.Y;
                excludeAreaViewModel.Width = excludeArea.Width;
                excludeAreaViewModel.Height = excludeArea.Height;
            }
            else
            {
                var excludeArea = RectangleMath.TransformToComputerWindowCoordinates(
                    defaultExcludeArea,
                    Height, Width);

                excludeAreaViewModel.Left = excludeArea.X;
                excludeAreaViewModel.Top = excludeArea.Y;
                excludeAreaViewModel.Width = excludeArea.Width;
                excludeAreaViewModel.Height = excludeArea.Height;
            }
        }
    }
}
