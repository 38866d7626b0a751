/*
 * Code-behind for the feedback window; it only loads the XAML-defined layout.
 */
using System.Windows;

namespace CameraCompanion.Components.Feedback.Private
{
    internal partial class FeedbackDialog : Window
    {
        public FeedbackDialog()
        {
            InitializeComponent();
        }
    }
}
