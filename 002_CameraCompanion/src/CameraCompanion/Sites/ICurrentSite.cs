/*
 * Holds the current Site as a settable value.
 */
namespace CameraCompanion.Sites
{
    public interface ICurrentSite
    {
        Site Value { get; set; }
    }
}
