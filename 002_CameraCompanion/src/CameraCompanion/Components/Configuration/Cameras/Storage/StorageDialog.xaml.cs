/*
 * Code-behind for a WPF window that only loads its XAML-defined layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Components.Configuration.Cameras.Storage
{
    /// <summary>
    /// Interaction logic for StorageDialog.xaml
    /// </summary>
    public partial class StorageDialog : Window
    {
        public StorageDialog()
        {
            InitializeComponent();
        }
    }
}
