/*
 * Wraps a resolution and marks it as low: width, height and native flag are copied to the base,
 * while the text comes from the wrapped object.
 */
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal class LowResolution : Resolution
    {
        private readonly Resolution resolution;

        public LowResolution(Resolution resolution) : base(resolution.Width, resolution.Height, resolution.IsNative)
        {
            this.resolution = resolution;
        }

        public override bool IsHigh { get { return false; } }
        public override bool IsLow { get { return true; } }

        public override string ToString()
        {
            return resolution.ToString();
        }

        protected override string GetAspectRatioSuffix()
        {
            // A named resolution gets no aspect ratio suffix; others keep the base suffix.
            if (resolution is NamedResolution)
            {
                return string.Empty;
            }

            return base.GetAspectRatioSuffix();
        }
    }
}
