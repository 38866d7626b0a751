/*
 * A Resolution whose ToString returns a fixed name instead of WxH. The base class gives it no
 * aspect ratio suffix, so ToDisplayString shows just the name.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public class NamedResolution : Resolution
    {
        private readonly string resolutionName;

        public NamedResolution(int width, int height, string resolutionName)
            : base(width, height)
        {
            this.resolutionName = resolutionName;
        }

        public override string ToString()
        {
            return resolutionName;
        }
    }
}
