using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    /// <summary>
    /// As <see cref="ListView"/>s interact badly with touch events a custom accessibility <see cref="AutomationPeer"/>s is needed to work with the accessibility robot during system test. 
    /// </summary>
    internal class TouchSafeListView : ListView
    {
        /// <summary>
        /// Replaces the default ListView peer so that items get TouchSafeListItemAutomationPeer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TouchSafeListViewAutomationPeer(this);
        }
    }
}
