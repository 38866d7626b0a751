/*
 * Attached property that saves an image of a WPF element to a file whenever its TakeSnapshot value
 * is set to a path. The change handler starts the capture only for a loaded element with a nonzero
 * size. The capture paints the element through a VisualBrush onto a canvas inside an invisible
 * window, renders that canvas to a 96 DPI bitmap and hands it to SnapshotFileWriter. The result is
 * reported through the element's DataContext when it implements ISnapshotSubscriber.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace CameraCompanion.Components.Snapshot
{
    public static class SnapshotBehaviors
    {
        /// <summary>
        /// WPF calls the change callback only when the value actually changes, so setting the same
        /// path again does not take a second snapshot.
        /// </summary>
        public static readonly DependencyProperty TakeSnapshotProperty = DependencyProperty.RegisterAttached(
            "TakeSnapshot", typeof(string), typeof(SnapshotBehaviors), new PropertyMetadata(TakeSnapshotChanged));

        public static string GetTakeSnapshot(DependencyObject target)
        {
            return (string)target.GetValue(SnapshotBehaviors.TakeSnapshotProperty);
        }

        public static void SetTakeSnapshot(DependencyObject target, string value)
        {
            target.SetValue(SnapshotBehaviors.TakeSnapshotProperty, value);
        }

        private static void TakeSnapshotChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var path = (string)e.NewValue;
            var element = (FrameworkElement)target;

            Telvonex.Core.Logging.Log.Debug("TakeSnapshotChanged - Path: {0}, IsLoaded: {1}, ActualWidth: {2}, ActualHeight: {3}", path, element.IsLoaded, element.ActualWidth, element.ActualHeight);

            // A blank path, an element that is not loaded, or a zero width or height is skipped
            // silently apart from the debug log.
            if (!string.IsNullOrWhiteSpace(path) && element.IsLoaded && element.ActualWidth > 0d && element.ActualHeight > 0d)
            {
                // At 96 DPI one device-independent unit maps to one pixel, so the bitmap size
                // follows ActualWidth and ActualHeight.
                TakeSnapshotAsync(element, path, new Point(96d, 96d)).FailOnFaulted();
            }
        }

        private static async Task TakeSnapshotAsync(FrameworkElement element, string filePath, Point dpi)
        {
            Telvonex.Core.Logging.Log.Info("Saving snapshot to {0}", filePath);

            // The brush mirrors the element's current look. The canvas copies its size and flow
            // direction so the capture matches what is on screen.
            var brush = new VisualBrush(element);

            var rectangle = new Canvas
            {
                Background = brush,
                FlowDirection = element.FlowDirection,
                Width = element.ActualWidth,
                Height = element.ActualHeight,
            };

            // The fully transparent, borderless window hosts the canvas so it is laid out before
            // rendering. It is owned by the element's window and placed at the top-left corner.
            var dummyWindow = new Window
            {
                FlowDirection = (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight),
                WindowStyle = WindowStyle.None,
                SizeToContent = SizeToContent.WidthAndHeight,
                AllowsTransparency = true,
                Opacity = 0.0d,
                Top = 0,
                Left = 0,
                Content = rectangle,
                Owner = Window.GetWindow(element)
            };
            dummyWindow.Show();

            // Sizes are truncated to whole pixels, so a width of 320.7 gives 320.
            var image = new RenderTargetBitmap((int)rectangle.Width, (int)rectangle.Height, dpi.X, dpi.Y, PixelFormats.Pbgra32);
            image.Render(rectangle);
            // Freezing makes the bitmap read-only, which lets it be used off the UI thread during
            // the save.
            image.Freeze();

            // The helper window is closed right after rendering, before the file is written.
            dummyWindow.Close();

            BitmapSource imageSource = image;

            SnapshotFileWriter writer = new SnapshotFileWriter();
            bool success = await writer.SaveSnapshotAsync(imageSource, filePath);
            ReportResult(success, element, filePath);
        }

        private static void ReportResult(bool successful, FrameworkElement element, string filePath)
        {
            // When the DataContext is not an ISnapshotSubscriber, neither success nor failure is
            // reported, and no error message appears.
            var snapshotSubscriber = element.DataContext as ISnapshotSubscriber;
            if (snapshotSubscriber != null)
            {
                if (successful)
                {
                    snapshotSubscriber.SnapshotCompleted(filePath);
                }
                else
                {
                    ShowSnapshotFailed();
                }
            }
        }

        private static void ShowSnapshotFailed()
        {
            // The error box is owned by the application's main window, not the window holding the
            // element.
            MessageBox.Show(Application.Current.MainWindow,
                Properties.Resources.CameraControl_SnapshotFailed,
                Properties.Resources.CameraControl_SnapshotTitle,
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
