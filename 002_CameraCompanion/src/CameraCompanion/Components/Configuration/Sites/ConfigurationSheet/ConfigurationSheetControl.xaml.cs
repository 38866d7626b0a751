using System.Diagnostics.CodeAnalysis;
using Telvonex.Core.Logging;
using Telvonex.Core.Logging.Private;
using Core.Components.Settings;
using Services.Components.Network;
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
        public ConfigurationSheetControl()
        {
            this.InitializeComponent();
        }
    }
}
