/*
 * Checks that each character of a string falls in one of two inclusive ranges, 0x20–0x7F or
 * 0xA0–0xFF, so characters such as tab (0x09) or 0x85 fail.
 */
using System.Linq;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal static class Latin1Verifier
    {
        private const int LowerLatin1CharValue = 0x20;
        private const int UpperLatin1CharValue = 0x7F;
        private const int LowerLatin1SupplementCharValue = 0xA0;
        private const int UpperLatin1SupplementCharValue = 0xFF;

        public static bool IsLatin1Compatible(string value)
        {
            // An empty string passes, because All returns true when there are no characters to
            // test.
            return value.All(IsCharacterLatin1);
        }

        public static bool IsCharacterLatin1(char character)
        {
            return IsEqualOrBetweenLimits(character, LowerLatin1CharValue, UpperLatin1CharValue) ||
                   IsEqualOrBetweenLimits(character, LowerLatin1SupplementCharValue, UpperLatin1SupplementCharValue);
        }

        private static bool IsEqualOrBetweenLimits(int number, int lowerLimit, int upperLimit)
        {
            return number >= lowerLimit && number <= upperLimit;
        }
    }
}
