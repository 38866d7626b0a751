/*
 * Horizontal popup alignment choices; Left is declared first, so it is the default.
 */
namespace CameraCompanion.UIResources.Behaviors.PopupBehaviors
{
    public enum HorizontalPlacement
    {
        Left,
        Right,
        Center
    }
}
