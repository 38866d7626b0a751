namespace CameraCompanion.Components.ContactInformation
{
    using System;
    using CameraCompanion.Configuration.ContactInformation;
    using System.Globalization;
    using System.Security;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Parses the string assigned to a contact information model and converts it to
    /// a rudimentary XAML-equivalent which can be used in the About dialog
    /// </summary>
    internal class ContactInformationParser : IContactInformationParser
    {
        /// <summary>
        /// Lines are split on this character only, so the '\r' of a CRLF pair stays at the end of
        /// each line's text.
        /// </summary>
        private const char LineBreak = '\n';
        private const string XamlLineBreak = "<LineBreak/>";
        private const string XamlTextBlockEnd = "</TextBlock>";
        private const string RunTag = "<Run Text='{0}'/>";
        private const string XamlTextBlockStart = "<TextBlock TextWrapping='Wrap' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>";

        /// <summary>
        /// The doubled braces are literal braces for string.Format, giving "{Binding LinkCommand}".
        /// The address becomes both the command parameter, with a "mailto:" prefix, and the visible
        /// text.
        /// </summary>
        private const string HyperLinkEmailTag =
            "<Hyperlink Command='{{Binding LinkCommand}}' CommandParameter='mailto:{0}'>{0}</Hyperlink>";

        private const string HyperLinkTag = "<Hyperlink Command='{{Binding LinkCommand}}' CommandParameter='{0}'>{0}</Hyperlink>";

        public string ParseDetails(string contactInformationDetails)
        {
            // Blank input gives an empty string rather than an empty TextBlock.
            if (string.IsNullOrWhiteSpace(contactInformationDetails))
            {
                return string.Empty;
            }

            // Escaping turns &, <, >, " and ' into entities, so user text cannot close the
            // single-quoted attributes or add elements. Links are then matched against the escaped
            // text.
            var escapedString = SecurityElement.Escape(contactInformationDetails);

            // We must get rid of these 2 characters or we will get a databinding error
            escapedString = escapedString.Replace("{", string.Empty);
            escapedString = escapedString.Replace("}", string.Empty);

            var xamlBuilder = new StringBuilder(XamlTextBlockStart);
            // Every line, the last included, is followed by a LineBreak. For example, "a\nb" gives
            // Run a, LineBreak, Run b, LineBreak.
            foreach (var line in escapedString.Split(LineBreak))
            {
                AddXamlLine(xamlBuilder, line);

                xamlBuilder.Append(XamlLineBreak);
            }

            xamlBuilder.Append(XamlTextBlockEnd);

            return xamlBuilder.ToString();
        }

        private static readonly Regex UrlRegex = new Regex(
            @"\b(?:(?:https?|ftp|file)://|www\.|ftp\.)[-A-Z0-9+&@#/%=~_|$?!:,.&amp;]*[A-Z0-9+&@#/%=~_|$&amp;]",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Needs a local part of word characters, dots or hyphens, then '@', a domain, and at least
        /// one dot segment of two or more word characters.
        /// </summary>
        private static readonly Regex EmailRegex = new Regex(@"([\w\.\-]+)@([\w\-]+)((\.(\w){2,256})+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Adds a representation of the line of text to the End of a <see cref="StringBuilder"/>
        /// In this representation, any links in the text will be wrapped in XAML Hyperlink-tags
        /// bound to the LinkCommand
        /// </summary>
        private static void AddXamlLine(StringBuilder xamlBuilder, string line)
        {
            // A URL takes precedence over an email address, and only the first link in a line
            // becomes a hyperlink. Any other link stays plain text in the trailing Run.
            var url = LookForUrl(line);
            if (!string.IsNullOrEmpty(url))
            {
                xamlBuilder.Append(GetXamlBeforeLink(line, url));
                xamlBuilder.Append(GetHyperLinkTag(url));
                xamlBuilder.Append(GetXamlAfterLink(line, url));
                return;
            }

            var email = LookForEmail(line);
            if (!string.IsNullOrEmpty(email))
            {
                xamlBuilder.Append(GetXamlBeforeLink(line, email));
                xamlBuilder.Append(GetEmailLinkTag(email));
                xamlBuilder.Append(GetXamlAfterLink(line, email));
                return;
            }

            // A line without a link, including an empty one, becomes a single Run.
            xamlBuilder.Append(GetRunTag(line));
        }

        private static string GetXamlAfterLink(string line, string parsedLink)
        {
            // Get the position after the link
            var afterUrlIndex = line.IndexOf(parsedLink, StringComparison.OrdinalIgnoreCase) + parsedLink.Length;

            return GetRunTag(line.Substring(afterUrlIndex));
        }

        private static string GetXamlBeforeLink(string line, string parsedLink)
        {
            var beforeUrlIndex = line.IndexOf(parsedLink, StringComparison.OrdinalIgnoreCase);
            // Remove keeps only the text before the link. If the link starts the line, this gives
            // an empty Run.
            return GetRunTag(line.Remove(beforeUrlIndex));
        }

        /// <summary>
        /// Tries to match a url string
        /// </summary>
        /// <param name="textToSearch">Text being searched</param>
        private static string LookForUrl(string textToSearch)
        {
            var url = UrlRegex.Matches(textToSearch);
            if (url.Count > 0)
            {
                return url[0].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Tries to match a email e.g using the format anything<@> anything<.> something (at least 2 letters)
        /// </summary>
        /// <param name="textToSearch">Text to match</param>
        private static string LookForEmail(string textToSearch)
        {
            var email = EmailRegex.Matches(textToSearch);
            if (email.Count > 0)
            {
                return email[0].Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Return a run tag with text hosted inside
        /// </summary>
        /// <param name="text">Text to use as Run's text</param>
        /// <returns>The Run-tag</returns>
        private static string GetRunTag(string text)
        {
            // The text goes inside a single-quoted attribute. Its quotes were already turned into
            // entities by the escaping in ParseDetails.
            return string.Format(CultureInfo.InvariantCulture, RunTag, text);
        }

        /// <summary>
        /// Return anHyperlink tag formatted and with LinkCommand as action bound
        /// </summary>
        /// <param name="content">Text to use as Hyperlink content</param>
        /// <returns>The URL Hyperlink-tag</returns>
        private static string GetHyperLinkTag(string content)
        {
            return string.Format(CultureInfo.InvariantCulture, HyperLinkTag, content);
        }

        /// <summary>
        /// Return anHyperlink tag formatted and with LinkCommand as action bound
        /// </summary>
        /// <param name="content">Text to use as Hyperlink content</param>
        /// <returns>The e-mail Hyperlink-tag</returns>
        private static string GetEmailLinkTag(string content)
        {
            return string.Format(CultureInfo.InvariantCulture, HyperLinkEmailTag, content);
        }
    }
}
