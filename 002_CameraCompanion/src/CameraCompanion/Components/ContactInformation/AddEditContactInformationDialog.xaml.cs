/*
 * Code-behind for the add or edit contact information dialog; its constructor only loads the
 * content defined in the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Components.ContactInformation
{
    /// <summary>
    /// Interaction logic for AddEditContactInformationDialog.xaml
    /// </summary>
    public partial class AddEditContactInformationDialog
    {
        public AddEditContactInformationDialog()
        {
            this.InitializeComponent();            
        }
    }
}
