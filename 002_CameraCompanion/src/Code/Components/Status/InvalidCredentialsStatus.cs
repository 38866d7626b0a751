/*
 * A marker status whose type alone distinguishes it from the other CameraStatusBase subclasses.
 */
namespace CameraCompanion.Components.Status
{
    public class InvalidCredentialsStatus : CameraStatusBase
    {
    }
}
