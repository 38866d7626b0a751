using System;
using System.Windows;
using System.Windows.Interop;

namespace CameraCompanion.Components.Progress.Private
{
    /// <summary>
    /// The progress dialog: it has no system menu, so it is closed by the task it shows (or its cancel button).
    /// </summary>
    public partial class ProgressDialog
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var handle = new WindowInteropHelper(this).Handle;
            NativeMethods.SetWindowLong(handle, NativeMethods.WindowStyles, NativeMethods.GetWindowLong(handle, NativeMethods.WindowStyles) & ~NativeMethods.WindowMenu);
        }
    }
}
