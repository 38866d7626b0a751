/*
 * Picks, from a camera's list of resolutions, the one whose pixel count is nearest a target,
 * preferring candidates that match an aspect ratio. CalculateBestResolution drops
 * UnknownResolution entries, decides which aspect ratio to match, and passes the remaining
 * candidates to TakeClosest, which reduces them pairwise with CompareResolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;


namespace CameraCompanion.Media.StreamProfiles.Resolutions.Private
{
    internal class DesiredResolutionService : IDesiredResolutionService
    {
        public Resolution CalculateBestResolution(IEnumerable<Resolution> cameraResolutions,
                                                  Resolution targetResolution,
                                                  AspectRatio desiredAspectRatio = AspectRatio.Unknown)
        {
            Parameter.RequiresNotNull(cameraResolutions);
            Parameter.Requires(cameraResolutions.Any());

            var validResolutions = cameraResolutions.Where(resolution => resolution != Resolution.UnknownResolution);
            // An explicit desired aspect ratio overrides the target's own; aspect ratio is ignored
            // only when both are Unknown.
            var targetAspectRatio = (desiredAspectRatio == AspectRatio.Unknown) ? targetResolution.AspectRatio : desiredAspectRatio;
            if (targetAspectRatio == AspectRatio.Unknown)
            {
                return TakeClosest(validResolutions, targetResolution.PixelCount);
            }

            var resolutionsWithRightAspectRatio = validResolutions.Where(resolution => resolution.AspectRatio == targetAspectRatio);
            if (resolutionsWithRightAspectRatio.Any())
            {
                return TakeClosest(resolutionsWithRightAspectRatio, targetResolution.PixelCount);
            }

            // With no candidate of the wanted ratio, any valid resolution may win, so a mismatched
            // ratio still gives a result. If every entry was UnknownResolution, the sequence here
            // is empty and TakeClosest's precondition fails.
            return TakeClosest(validResolutions, targetResolution.PixelCount);
        }

        private static Resolution TakeClosest(IEnumerable<Resolution> resolutions, int desiredPixelCount)
        {
            Parameter.Requires(resolutions.Any());

            // This Min overload takes a two-argument function returning a Resolution, and
            // CompareResolution supplies the nearer of each pair.
            return resolutions.Min((r1, r2) => CompareResolution(r1, r2, desiredPixelCount));
        }

        private static Resolution CompareResolution(Resolution resolution1, Resolution resolution2, int desiredPixelCount)
        {
            var diff1 = Math.Abs(resolution1.PixelCount - desiredPixelCount);
            var diff2 = Math.Abs(resolution2.PixelCount - desiredPixelCount);
            // Ties keep resolution2 because the test is strict. Example: against 921600 pixels,
            // counts 786432 and 1228800 give diffs 135168 and 307200, so the first wins.
            return diff1 < diff2 ? resolution1 : resolution2;
        }
    }
}
