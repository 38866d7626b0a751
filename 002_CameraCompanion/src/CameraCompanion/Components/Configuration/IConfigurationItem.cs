using Common.Help;

namespace CameraCompanion.Components.Configuration
{
    /// <summary>
    /// An item in the configuration dialog tree menu.
    /// </summary>
    public interface IConfigurationItem
    {
        /// <summary>
        /// Gets the tool tip for the item.
        /// </summary>
        string ToolTip { get; }

        /// <summary>
        /// Gets the help id for the item.
        /// </summary>
        HelpId HelpId { get; }
    }
}
