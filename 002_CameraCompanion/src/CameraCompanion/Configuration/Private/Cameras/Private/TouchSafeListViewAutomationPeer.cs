using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    /// <summary>
    /// Custom list view <see cref="AutomationPeer"/> which can handle touch properly.
    /// </summary>
    internal class TouchSafeListViewAutomationPeer : ItemsControlAutomationPeer
    {
        private const string Name = "TouchSafeListView";

        /// <summary>
        /// Initiates an instance of the touch safe list view <see cref="AutomationPeer"/>.
        /// </summary>
        /// <param name="owner">The owning list view.</param>
        public TouchSafeListViewAutomationPeer(ItemsControl owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the control name.
        /// </summary>
        /// <returns>
        /// Returns the string that contains the control name.
        /// </returns>
        protected override string GetNameCore()
        {
            // A fixed name is reported regardless of the owner's properties.
            return Name;
        }

        /// <summary>
        /// Creates peer for an item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// The peer for the item.
        /// </returns>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Every item, including data items without a container, gets the touch-safe item peer.
            return new TouchSafeListItemAutomationPeer(item, this);
        }
    }
}
