using System.Windows.Controls;

namespace CameraCompanion.Components.Status
{
    /// <summary>
    /// Interaction logic for StatusControl.xaml
    /// </summary>
    public partial class StatusControl : UserControl
    {
    
        /// <summary>
        /// Only loads the XAML. The control has no logic of its own.
        /// </summary>
        public StatusControl()
        {
            this.InitializeComponent();
        }
    }
}
