/*
 * Code-behind for the contact details view; its constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace CameraCompanion.Components.ContactInformation
{
    public partial class ContactInformationDetailsControl : UserControl
    {
        public ContactInformationDetailsControl()
        {
            InitializeComponent();
        }
    }
}
