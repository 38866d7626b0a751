/*
 * Selects usable resolutions from a list. It drops 0x0 entries, groups the rest by exact
 * width-to-height ratio, and keeps every group that has at least two entries including a low one.
 * If no group qualifies, it keeps every group with at least two entries, regardless of width, and
 * the result can still be empty. The low and high filters simply apply IsLow or IsHigh.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    internal static class ResolutionFilter
    {
        public static IEnumerable<Resolution> FilterResolutions(IEnumerable<Resolution> resolutions)
        {
            var groupedResolutions = GroupByAspectRatio(resolutions);
            var allUsableResolutions = GetAllUsableResolutions(groupedResolutions).ToList();
            if (allUsableResolutions.Any())
            {
                return allUsableResolutions;
            }

            // With only 1920x1080 and 1280x720 there is no low entry, so no group qualifies above.
            // Both come back from here instead.
            return GetFallbackResolutions(groupedResolutions);
        }

        public static IEnumerable<Resolution> FilterLowResolutions(IEnumerable<Resolution> resolutions)
        {
            return resolutions.Where(resolution => resolution.IsLow).ToList();
        }

        public static IEnumerable<Resolution> FilterHighResolutions(IEnumerable<Resolution> resolutions)
        {
            return resolutions.Where(resolution => resolution.IsHigh).ToList();
        }

        private static Dictionary<float, IEnumerable<Resolution>> GroupByAspectRatio(IEnumerable<Resolution> resolutions)
        {
            // Groups by the float ratio, not by the AspectRatio value, so unrecognised ratios
            // still group. 640x480 and 800x600 share 1.3333. A non-zero width with height 0 gives
            // an infinite key instead of an exception.
            return resolutions.
                Where(resolution => !resolution.Equals(Resolution.UnknownResolution)).
                GroupBy(resolution => ((float)resolution.Width) / resolution.Height).
                ToDictionary(group => group.Key, group => group.Select(resolution => resolution));
        }

        private static IEnumerable<Resolution> GetAllUsableResolutions(Dictionary<float, IEnumerable<Resolution>> groupedResolutions)
        {
            var allUsableResolutions = new List<Resolution>();
            foreach (var group in groupedResolutions)
            {
                IEnumerable<Resolution> groupOfResolutions = group.Value;
                // For 1920x1080, 1280x720 and 640x360, all three share the 16:9 ratio and 640 is
                // low, so all are kept. A lone 800x600 is dropped.
                if (groupOfResolutions.Count() >= 2 && HasLowResolution(groupOfResolutions))
                {
                    allUsableResolutions.AddRange(groupOfResolutions);
                }
            }
            return allUsableResolutions;
        }

        private static IEnumerable<Resolution> GetFallbackResolutions(Dictionary<float, IEnumerable<Resolution>> groupedResolutions)
        {
            var fallbackResolutions = new List<Resolution>();
            foreach (var group in groupedResolutions)
            {
                IEnumerable<Resolution> groupOfResolutions = group.Value;
                if (groupOfResolutions.Count() >= 2)
                {
                    fallbackResolutions.AddRange(groupOfResolutions);
                }
            }
            return fallbackResolutions;
        }

        private static bool HasLowResolution(IEnumerable<Resolution> resolutions)
        {
            return resolutions.Any(resolution => resolution.IsLow);
        }
    }
}
