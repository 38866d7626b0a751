/*
 * List view that swaps in a custom automation peer for UI automation and leaves all other
 * behaviour to ListView.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CameraCompanion.Configuration.Private.Cameras.Private;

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
