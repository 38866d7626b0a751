/*
 * WPF window for the feedback dialog; the constructor only loads its XAML layout.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    using System.Windows;

    sealed partial class FeedbackDialog : Window
    {
        public FeedbackDialog()
        {
            InitializeComponent();
        }
    }
}
