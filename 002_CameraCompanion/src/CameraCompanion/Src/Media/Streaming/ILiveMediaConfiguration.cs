/*
 * Supplies the stream parameters, as name-value pairs, that a live media URL carries.
 */
using System.Collections.Generic;

namespace CameraCompanion.Media.Streaming
{
    public interface ILiveMediaConfiguration
    {
        IDictionary<string, string> GetUrlStreamParameters();
    }
}
