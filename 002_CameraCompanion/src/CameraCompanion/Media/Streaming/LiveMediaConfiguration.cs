/*
 * Supplies stream URL parameters that select a named camera stream profile. GetUrlStreamParameters
 * is virtual so that subclasses can add entries.
 */
using System.Collections.Generic;
using Telvonex.Core.Contracts;


namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Creates a <see cref="LiveMediaConfiguration"/> for live streaming using a <see cref="CameraStreamProfile"/>.
    /// </summary>
    public class LiveMediaConfiguration : ILiveMediaConfiguration
    {
        readonly string cameraStreamProfileName;

        public LiveMediaConfiguration(string cameraStreamProfileName)
        {
            Parameter.RequiresNotNull(cameraStreamProfileName);

            this.cameraStreamProfileName = cameraStreamProfileName;
        }

        public virtual IDictionary<string, string> GetUrlStreamParameters()
        {
            // Each call builds a new dictionary, so callers and subclasses can add to it without
            // changing this object.
            return new Dictionary<string, string>()
                       {
                           {"streamprofile", cameraStreamProfileName}
                       };
        }
    }
}
