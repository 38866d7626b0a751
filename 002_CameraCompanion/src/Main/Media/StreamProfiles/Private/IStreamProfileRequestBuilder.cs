using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    /// <summary>
    /// The parameter requests (StreamProfile group of param.cgi) that add, list and change a camera's stream profiles.
    /// </summary>
    public interface IStreamProfileRequestBuilder
    {
        NameValueCollection MakeAddStreamProfileRequest(StreamProfile profile);

        IList<string> MakeListStreamProfileParametersRequest();

        NameValueCollection MakeUpdateStreamProfileRequest(StreamProfile profile);
    }
}
