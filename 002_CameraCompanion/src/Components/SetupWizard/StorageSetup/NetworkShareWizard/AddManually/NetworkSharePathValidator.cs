/*
 * Accepts only a UNC path of the exact form \\host\share. The path must parse as a UNC URI with
 * one path segment and no trailing backslash. The host must be a recognised DNS name or IP address
 * using restricted characters. The share name must be a short name with only valid file-name
 * characters. Any other value, including a null, empty or non-string one, fails.
 */
using System;
using System.IO;
using System.Linq;
using Telvonex.UI.Mvvm.Validation;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddManually
{
    public class NetworkSharePathValidator : IValidationRule
    {
        public string ErrorMessage
        {
            get { return Properties.Resources.StorageSetup_InvalidNetworkSharePath; }
        }

        public bool Validate(object value)
        {
            // A non-string value becomes null here and is rejected by the empty check.
            var path = value as string;

            return !string.IsNullOrEmpty(path) && IsValidPath(path);
        }

        private static bool IsValidPath(string path)
        {
            Uri uri;

            try
            {
                // Unparsable or relative input throws UriFormatException and counts as invalid.
                uri = new Uri(path);
            }
            catch (UriFormatException)
            {
                return false;
            }

            // Two segments mean a root plus exactly one name, so \\host\share\sub is rejected. A
            // trailing backslash is refused explicitly.
            if (!uri.IsUnc || uri.Segments.Length != 2 || path.EndsWith("\\", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // For example, \\nas01\backup splits into "", "", "nas01" and "backup". Four parts
            // confirm the backslash form, and parts[3] is the share name.
            var parts = path.Split('\\');

            return parts.Length == 4 && IsValidHost(uri.Host) && IsValidShare(parts[3]);
        }

        private static bool IsValidHost(string host)
        {
            var hostNameType = Uri.CheckHostName(host);

            // Unknown and Basic host types are refused. The host must also be at most 255
            // characters, each an ASCII letter, digit, dot, hyphen or underscore.
            return hostNameType != UriHostNameType.Unknown && hostNameType != UriHostNameType.Basic &&
                   host.Length <= 255 && host.All(c =>
                   {
                       if (c >= 'A' && c <= 'Z')
                       {
                           return true;
                       }

                       if (c >= 'a' && c <= 'z')
                       {
                           return true;
                       }

                       if (c >= '0' && c <= '9')
                       {
                           return true;
                       }

                       return c == '.' || c == '-' || c == '_';
                   });
        }

        private static bool IsValidShare(string share)
        {
            // Names over 99 characters, names with a leading space and names containing characters
            // invalid in file names are rejected.
            if (share.Length > 99)
            {
                return false;
            }

            if (share.StartsWith(" ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return share.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
        }
    }
}
