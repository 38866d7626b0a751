/*
 * Vertical popup alignment choices; Top is declared first, so it is the default.
 */
namespace CameraCompanion.UIResources.Behaviors.PopupBehaviors
{
    public enum VerticalPlacement
    {
        Top,
        Bottom,
        Center
    }
}
