using System.Collections.Generic;
using System.Globalization;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.StreamProfiles.Resolutions;


namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Creates a <see cref="CustomLiveMediaConfiguration"/> for live streaming using a <see cref="Resolution"/> and frame rate.
    /// </summary>
    public class CustomLiveMediaConfiguration : ILiveMediaConfiguration
    {
        readonly IDictionary<string, string> queryParameters;

        /// <summary>
        /// Pairs are copied into a dictionary of our own. A duplicate key makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        public CustomLiveMediaConfiguration(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            Parameter.RequiresNotNull(parameters);

            queryParameters = new Dictionary<string, string>();
            foreach (var param in parameters)
            {
                queryParameters.Add(param.Key, param.Value);
            }
        }

        /// <summary>
        /// Create a <see cref="CustomLiveMediaConfiguration"/> for live streaming.
        /// </summary>
        /// <param name="resolution"><see cref="Resolution"/> that will be used for the stream.</param>
        /// <param name="frameRate">The frame rate that will be used for the stream. This value must be >= 0.</param>
        public CustomLiveMediaConfiguration(Resolution resolution, int frameRate)
        {
            Parameter.RequiresNotNull(resolution);
            // A frame rate of 0 is accepted.
            Parameter.Requires(frameRate >= 0);

            // Invariant culture keeps the fps number free of locale formatting.
            var ic = CultureInfo.InvariantCulture;
            queryParameters = new Dictionary<string, string>
            {
                {"resolution", resolution.ToString()},
                {"fps", frameRate.ToString(ic)}
            };
        }

        /// <summary> Returns a dictionary with the URL parameters needed to open a live stream.</summary>
        public IDictionary<string, string> GetUrlStreamParameters()
        {
            // A new dictionary is built on each call, so callers can change the result without
            // touching this configuration.
            var urlStreamParameters = new Dictionary<string, string>();
            foreach (var param in queryParameters)
            {
                urlStreamParameters.Add(param.Key, param.Value);
            }
            // These four keys are always added as "0". A query parameter already using one of them
            // makes Add throw ArgumentException.
            urlStreamParameters.Add("clock", "0");
            urlStreamParameters.Add("date", "0");
            urlStreamParameters.Add("text", "0");
            urlStreamParameters.Add("overlayimage", "0");

            return urlStreamParameters;
        }
    }
}
