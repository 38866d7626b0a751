/*
 * Chooses RepeatButtonStyle for containers that are RepeatButtons and leaves every other container
 * to StyleSelector's default choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Themes.Light.Controls
{
    internal class ToolBarItemStyleSelector : StyleSelector
    {
        public Style RepeatButtonStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var button = container as RepeatButton;
            Style style = null;

            if (button != null)
            {
                style = RepeatButtonStyle;
            }

            // A null RepeatButtonStyle also falls through to the base choice, even for a
            // RepeatButton.
            return style ?? base.SelectStyle(item, container);
        }
    }
}
