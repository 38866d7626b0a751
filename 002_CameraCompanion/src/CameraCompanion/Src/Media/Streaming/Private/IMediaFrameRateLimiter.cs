/*
 * Decides, for each timestamp and sync-point flag, whether a frame fits within a settable rate
 * Limit. Include and Exclude record frames, and Reset clears that record.
 */
using System;

namespace CameraCompanion.Media.Streaming.Private
{
    internal interface IMediaFrameRateLimiter
    {
        double Limit { get; set; }
        bool IsFrameRateLimited { get; }

        void Include(DateTime timestamp, bool isSyncPoint);
        void Exclude(DateTime timestamp, bool isSyncPoint);
        bool ShouldInclude(DateTime timestamp, bool isSyncPoint);
        void Reset();
    }
}
