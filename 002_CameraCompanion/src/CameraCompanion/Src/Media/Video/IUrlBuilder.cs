/*
 * Builds live and playback URIs for a stream identifier; the playback URI also takes a position.
 */
using System;

namespace CameraCompanion.Media.Video
{
    internal interface IUrlBuilder
    {
        Uri CreateLiveUrl(Guid identifier);
        Uri CreatePlaybackUrl(Guid identifier, TimeSpan position);
    }
}
