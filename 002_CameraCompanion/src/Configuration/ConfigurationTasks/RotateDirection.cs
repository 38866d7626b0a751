/*
 * Rotation direction; Clockwise equals Right, Counterclockwise equals Left.
 */
namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public enum RotateDirection
    {
        Right,
        Left,
        Clockwise = Right,
        Counterclockwise = Left
    }
}
