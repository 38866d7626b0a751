/*
 * Sides a message arrow can sit on; Bottom is declared first, so it is the default.
 */
namespace CameraCompanion.Controls.Messages
{
    public enum ArrowPlacement
    {
        Bottom,
        Left,
        Right
    }
}
