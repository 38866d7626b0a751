/*
 * Code-behind for the contact information window; at construction it only loads the content
 * defined in its XAML.
 */
namespace CameraCompanion.Components.ContactInformation
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for ContactInformationDialog.xaml
    /// </summary>
    public partial class ContactInformationDialog : Window
    {
        public ContactInformationDialog()
        {
            InitializeComponent();
        }
    }
}
