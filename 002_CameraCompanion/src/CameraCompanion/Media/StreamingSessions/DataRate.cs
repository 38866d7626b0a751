/*
 * Holds a single data-rate reading that is passed to live-stream callbacks.
 */
namespace CameraCompanion.Media.StreamingSessions
{
    public class DataRate
    {
        public DataRate(double currentDataRate)
        {
            CurrentDataRate = currentDataRate;
        }

        public double CurrentDataRate { get; private set; }
    }
}
