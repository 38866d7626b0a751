namespace CameraCompanion.Components.ApplicationWindow
{
    using System.Windows;

    /// <summary>
    /// Class ScreenParameters.
    /// Implements the <see cref="IScreenParameters" />
    /// </summary>
    /// <seealso cref="IScreenParameters" />
    public class ScreenParameters : IScreenParameters
    {
        /// <summary>
        /// Gets the virtual screen top.
        /// </summary>
        /// <value>The virtual screen top.</value>
        public double VirtualScreenTop
        {
            get
            {
                // Can be negative when a monitor sits above the primary one.
                return SystemParameters.VirtualScreenTop;
            }
        }

        /// <summary>
        /// Gets the virtual screen left.
        /// </summary>
        /// <value>The virtual screen left.</value>
        public double VirtualScreenLeft
        {
            get
            {
                // Can be negative when a monitor sits left of the primary one.
                return SystemParameters.VirtualScreenLeft;
            }
        }

        /// <summary>
        /// Gets the virtual screen width.
        /// </summary>
        /// <value>The virtual screen width.</value>
        public double VirtualScreenWidth
        {
            get
            {
                return SystemParameters.VirtualScreenWidth;
            }
        }

        /// <summary>
        /// Gets the height of the virtual screen.
        /// </summary>
        /// <value>The height of the virtual screen.</value>
        public double VirtualScreenHeight
        {
            get
            {
                return SystemParameters.VirtualScreenHeight;
            }
        }
    }
}
