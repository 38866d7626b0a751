using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CameraCompanion.Components.TouchExtensions;

namespace CameraCompanion.Components.Configuration.Cameras
{
    public class TouchSafeListView : ListView
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TouchSafeListViewAutomationPeer(this);
        }
    }
}
