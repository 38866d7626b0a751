/*
 * A named resolution with width and height both zero.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public class NamedUnknownResolution : NamedResolution
    {
        public NamedUnknownResolution(string resolutionName) : base(0, 0, resolutionName)
        {
        }
    }
}
