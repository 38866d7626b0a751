using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.Components.Configuration.Cameras.GeneralSettings
{
    /// <summary>
    /// Interaction logic for GeneralSettingsDialog.xaml
    /// </summary>
    public partial class GeneralSettingsDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralSettingsDialog"/> class.
        /// </summary>
        public GeneralSettingsDialog()
        {
            // Builds the controls declared in the XAML; this window has no other code-behind
            // logic.
            InitializeComponent();
        }
    }
}
