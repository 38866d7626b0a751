using System.Diagnostics.CodeAnalysis;
using Telvonex.Core.Logging;
// using Telvonex.Core.Logging.Private; (no such namespace in the tree or the stand-ins; nothing of it is used here)
// using Core.Components.Settings; (no such namespace in the tree; nothing of it is used here)
// using Services.Components.Network; (no such namespace in the tree; nothing of it is used here)
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CameraCompanion.Components.Configuration.Sites.ConfigurationSheet
{
    /// <summary>
    /// Interaction logic for ConfigurationSheetControl.xaml
    /// </summary>
    public partial class ConfigurationSheetControl
    {
        /// <summary>
        /// InitializeComponent loads the control's XAML markup, and it must run before any element
        /// named in that markup is used.
        /// </summary>
        public ConfigurationSheetControl()
        {
            this.InitializeComponent();
        }
    }
}
