namespace CameraCompanion.Components.ApplicationWindow
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// Code-behind only loads the XAML markup and holds no logic of its own.
        /// </summary>
        public AboutDialog()
        {
            this.InitializeComponent();
        }
    }
}
