/*
 * Holds compiled, case-insensitive, multiline regexes that find stream profile ids in response
 * text. They match lines ending in StreamProfile.<id>.Name or StreamProfile.<id>.Default.Name.
 */
using System.Text.RegularExpressions;

namespace CameraCompanion.Media.StreamProfiles.Private
{
    internal static class VapixResponseRegex
    {
        /// <summary>
        /// The id group takes every character up to the next dot or equals sign. IdMatchPattern is
        /// the substitution that refers to that group.
        /// </summary>
        internal const string StreamProfileNamesRegResponsePattern = @"StreamProfile.(?<id>[^=\.]*).Name$";
        internal const string StreamProfileDefaultNamesRegResponsePattern = @"StreamProfile.(?<id>[^=\.]*).Default.Name$";
        internal const string IdMatchPattern = "${id}";
        internal static readonly RegexOptions RegexOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.CultureInvariant;

        internal static readonly Regex ListStreamProfilesResponseExp = new Regex(StreamProfileNamesRegResponsePattern, RegexOptions);
        internal static readonly Regex ListStreamProfilesDefaultNameResponseExp = new Regex(StreamProfileDefaultNamesRegResponsePattern, RegexOptions);
    }
}
