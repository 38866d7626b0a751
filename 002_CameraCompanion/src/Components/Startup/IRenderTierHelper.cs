/*
 * Returns the render capability tier as a nullable integer.
 */
namespace CameraCompanion.Components.Startup
{
    public interface IRenderTierHelper
    {
        int? GetRenderCapabilityTier();
    }
}
