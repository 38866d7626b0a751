/*
 * Code-behind for an OK/Cancel button panel that lets the hosting view enable or disable OK and
 * show or hide Cancel through two bool dependency properties. Both properties default to true, so
 * a panel with nothing set shows an enabled OK button and a visible Cancel button.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace CameraCompanion.Controls
{
    /// <summary>
    /// Interaction logic for OkCancelButtonPanelControl.xaml
    /// </summary>
    public partial class OkCancelButtonPanelControl : UserControl
    {
        public static readonly DependencyProperty IsOkEnabledProperty =
            DependencyProperty.Register(
            "IsOkEnabled",
            typeof(bool),
            typeof(OkCancelButtonPanelControl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty IsCancelVisibleProperty =
            DependencyProperty.Register(
            "IsCancelVisible",
            typeof(bool),
            typeof(OkCancelButtonPanelControl),
            new PropertyMetadata(true));

        public OkCancelButtonPanelControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// XAML and bindings read and write IsOkEnabledProperty directly, bypassing this wrapper,
        /// so any logic added here would not run for them.
        /// </summary>
        public bool IsOkEnabled
        {
            get
            {
                return (bool)this.GetValue(IsOkEnabledProperty);
            }

            set
            {
                this.SetValue(IsOkEnabledProperty, value);
            }
        }

        public bool IsCancelVisible
        {
            get
            {
                return (bool)this.GetValue(IsCancelVisibleProperty);
            }

            set
            {
                this.SetValue(IsCancelVisibleProperty, value);
            }
        }     
    }
}
