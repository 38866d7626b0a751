/*
 * Holds two live view resolution strings, a main video resolution and a low resolution, each set
 * once by a constructor and readable through properties.
 */
namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal class LiveViewResolutions
    {
        private readonly string mainVideoResolution;
        private readonly string lowResolution;

        /// <summary>
        /// Chains to the two-argument constructor, so LowResolution stays null when only a main
        /// resolution is given.
        /// </summary>
        public LiveViewResolutions(string mainVideoResolution) : this(mainVideoResolution, null)
        {
        }

        public LiveViewResolutions(string mainVideoResolution, string lowResolution)
        {
            this.mainVideoResolution = mainVideoResolution;
            this.lowResolution = lowResolution;
        }

        public string MainVideoResolution
        {
            get {return mainVideoResolution; }
        }

        public string LowResolution
        {
            get { return lowResolution; }
        }
    }
}
