/*
 * Makes the first click into the site name box select its whole text, while clicks into an already
 * focused box place the caret as usual.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Components.Configuration.Sites.Name
{
    public partial class NameControl : UserControl
    {
        private bool hadFocus;

        public NameControl()
        {
            InitializeComponent();
        }

        private void TextBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview events run before the box handles the click and takes focus, so this records
            // the focus state from before the click.
            hadFocus = SiteNameTextBox.IsFocused;
        }

        private void TextBox_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!hadFocus)
            {
                SiteNameTextBox.SelectAll();
            }
        }
    }
}
