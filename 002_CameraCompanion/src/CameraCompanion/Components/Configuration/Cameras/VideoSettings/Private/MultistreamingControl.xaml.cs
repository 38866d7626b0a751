/*
 * Code-behind for a XAML control whose constructor only loads its markup.
 */
#region Using Directives

using System.Windows.Controls;

#endregion

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal partial class MultistreamingControl
    {
        public MultistreamingControl()
        {
            InitializeComponent();
        }
    }
}
