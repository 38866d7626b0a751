// Stand-in for a camera's LED light (illuminator): on or off, and its intensity.
namespace DeviceStandIn
{
    /// <summary>
    /// The LED light of a camera whose Properties.LightControl.LightControl is yes: off at start, intensity 100 (0..100).
    /// </summary>
    public sealed partial class StandInDevice
    {
        private bool lightOn;
        private int lightIntensity = 100;

        public bool HasLight => GetParameter("Properties.LightControl.LightControl") == "yes";

        /// <summary>Whether its light is on now.</summary>
        public bool IsLightOn
        {
            get
            {
                lock (sync)
                {
                    return lightOn;
                }
            }

            internal set
            {
                lock (sync)
                {
                    lightOn = value;
                }
            }
        }

        /// <summary>The intensity (0..100) its light shines at when on.</summary>
        public int LightIntensity
        {
            get
            {
                lock (sync)
                {
                    return lightIntensity;
                }
            }

            internal set
            {
                lock (sync)
                {
                    lightIntensity = value;
                }
            }
        }
    }
}
