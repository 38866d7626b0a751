/*
 * An immutable stream profile: properties are set only in the constructor. The With methods return
 * new instances that change only the named values. Each copy points to the same
 * AdditionalParameters collection object as its source. The upgrade service uses
 * WithNameAndDescription to rename legacy profiles while keeping their quality settings.
 */
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Media.StreamProfiles
{
    public class StreamProfile
    {
        public const int MaxFrameRate = 0;

        /// <summary>
        /// Name, description and resolution must not be null. Id, encoding and additional
        /// parameters may be null, and the frame rate is not checked.
        /// </summary>
        public StreamProfile(string name, string id, string description, int frameRate, Resolution videoResolution, string videoEncoding, NameValueCollection additionalParameters)
        {
            Parameter.RequiresNotNull(name);
            Parameter.RequiresNotNull(description);
            Parameter.RequiresNotNull(videoResolution);

            Name = name;
            Id = id;
            Description = description;
            FrameRate = frameRate;
            VideoResolution = videoResolution;
            VideoEncoding = videoEncoding;
            AdditionalParameters = additionalParameters;
        }

        public string Name { get; private set; }

        public string Id { get; private set; }

        public string Description { get; private set; }

        public int FrameRate { get; private set; }

        public Resolution VideoResolution { get; private set; }

        public string VideoEncoding { get; private set; }

        public NameValueCollection AdditionalParameters { get; private set; }

        /// <summary>
        /// Goes through the constructor, so a null name or description is rejected here as well.
        /// </summary>
        public StreamProfile WithNameAndDescription(string name, string description)
        {
            return new StreamProfile(name, Id, description, FrameRate, VideoResolution, VideoEncoding, AdditionalParameters);
        }

        public StreamProfile WithResolution(Resolution resolution)
        {
            return new StreamProfile(Name, Id, Description, FrameRate, resolution, VideoEncoding, AdditionalParameters);
        }

        /// <summary>
        /// Replaces resolution and frame rate together and keeps every other value.
        /// </summary>
        public StreamProfile WithQuality(Resolution resolution, int frameRate)
        {
            return new StreamProfile(Name, Id, Description, frameRate, resolution, VideoEncoding, AdditionalParameters);
        }
    }
}
