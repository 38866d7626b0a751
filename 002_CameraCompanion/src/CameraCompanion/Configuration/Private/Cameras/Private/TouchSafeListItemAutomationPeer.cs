using System.Windows.Automation.Peers;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    /// <summary>
    /// Custom list view item <see cref="AutomationPeer"/> which can handle touch properly.
    /// </summary>
    internal class TouchSafeListItemAutomationPeer : ItemAutomationPeer
    {
        private const string Name = "TouchSafeListViewItem";
        private const string ClassName = "ListViewItem";

        /// <summary>
        /// Initiates an instance of the touch safe list view item <see cref="AutomationPeer"/>.
        /// </summary>
        /// <param name="item">The item for which to initiate the peer.</param>
        /// <param name="itemsControlAutomationPeer">The parents <see cref="AutomationPeer"/>.</param>
        public TouchSafeListItemAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
        {

        }

        /// <summary>
        ///   Gets the control name.
        /// </summary>
        /// <returns>
        /// Returns the string that contains the control name.
        /// </returns>
        protected override string GetNameCore()
        {
            // Exposes the item's ToString text as the automation name, falling back to a fixed
            // name when there is no item.
            return Item != null ? Item.ToString() : Name;
        }

        /// <summary>
        ///   Gets the control type for the element associated with the <see cref="T:System.Windows.Automation.Peers.AutomationPeer" />. Called by <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetAutomationControlType" />.
        /// </summary>
        /// <returns>
        ///   A value of the enumeration.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Items report as Text instead of ListItem.
            return AutomationControlType.Text;
        }

        /// <summary>
        ///   Gets the class name of the control.
        /// </summary>
        /// <returns>
        /// Returns the string that contains the class name.
        /// </returns>
        protected override string GetClassNameCore()
        {
            // Keeps the standard list item class name so automation sees "ListViewItem" while the
            // name identifies the touch-safe peer.
            return ClassName;
        }
    }
}
