/*
 * Builds the parameter collections for adding and updating a stream profile, and the list of
 * parameter names to read back. Both add and update encode the profile's codec, resolution, frame
 * rate and extra pairs into one value with the same composer. Add uses the literal group S in its
 * keys. Update builds its keys from the profile's Id.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal class StreamProfileRequestBuilder : IStreamProfileRequestBuilder
    {
        /// <summary>
        /// Listed as the third name in MakeListStreamProfileParametersRequest. The asterisk stands
        /// in the group position instead of a fixed image index.
        /// </summary>
        private const string AppearanceResolutionParameter = "Image.*.Appearance.Resolution";

        public NameValueCollection MakeAddStreamProfileRequest(StreamProfile profile)
        {
            string streamProfileParameters = StreamProfileParametersValueComposer(profile);

            NameValueCollection addStreamProfileRequest = new NameValueCollection();
            addStreamProfileRequest.Add("StreamProfile.S.Name", profile.Name);
            addStreamProfileRequest.Add("StreamProfile.S.Description", profile.Description);
            addStreamProfileRequest.Add("StreamProfile.S.Parameters", streamProfileParameters);

            return addStreamProfileRequest;
        }
        
        public IList<string> MakeListStreamProfileParametersRequest()
        {
            // A C# array returned as IList is fixed-size, so a caller that calls Add or Remove on
            // it gets NotSupportedException.
            return new[] {"StreamProfile", "ImageSource.I0.Sensor.AspectRatio", AppearanceResolutionParameter};
        }

        public NameValueCollection MakeUpdateStreamProfileRequest(StreamProfile profile)
        {
            string streamProfileParameters = StreamProfileParametersValueComposer(profile);
            // ParameterComposer joins the three parts with dots, so an Id of 3 gives the keys
            // StreamProfile.3.Name, StreamProfile.3.Description and StreamProfile.3.Parameters.
            string streamProfileNameKey = ParameterComposer("StreamProfile", profile.Id, "Name");
            string streamProfileDescriptionKey = ParameterComposer("StreamProfile", profile.Id, "Description");
            string streamProfileParametersKey = ParameterComposer("StreamProfile", profile.Id, "Parameters");

            NameValueCollection updateStreamProfileRequest = new NameValueCollection();
            updateStreamProfileRequest.Add(streamProfileNameKey, profile.Name);
            updateStreamProfileRequest.Add(streamProfileDescriptionKey, profile.Description);
            updateStreamProfileRequest.Add(streamProfileParametersKey, streamProfileParameters);

            return updateStreamProfileRequest;
        }

        /// <summary>
        /// Codec h264, resolution 1280x720, fps 25 and an extra pair compression=30 give
        /// videocodec=h264&amp;resolution=1280x720&amp;fps=25&amp;compression=30. Each value is
        /// appended in its string form.
        /// </summary>
        private static string StreamProfileParametersValueComposer(StreamProfile profile)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("videocodec=");
            sb.Append(profile.VideoEncoding);
            sb.Append("&");
            sb.Append("resolution=");
            sb.Append(profile.VideoResolution);
            sb.Append("&");
            sb.Append("fps=");
            sb.Append(profile.FrameRate);
            // Extra pairs follow in the collection's key order. A key added with several values
            // yields them joined by commas, because NameValueCollection's indexer joins them that
            // way.
            if (profile.AdditionalParameters != null)
            {
                foreach (string key in profile.AdditionalParameters.Keys)
                {
                    sb.Append("&");
                    sb.Append(key + "=");
                    sb.Append(profile.AdditionalParameters[key]);
                }
            }

            return sb.ToString();
        }

        private static string ParameterComposer(string parentGroup, string group, string parameter)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(parentGroup);
            sb.Append(".");
            sb.Append(group);
            sb.Append(".");
            sb.Append(parameter);

            return sb.ToString();
        }
    }
}
