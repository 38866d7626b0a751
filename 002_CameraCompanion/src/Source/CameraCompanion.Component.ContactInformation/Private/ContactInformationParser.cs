/*
 * Turns free-form contact text into a XAML TextBlock string that shows the text line by line and
 * turns web and mail addresses into hyperlinks. ParseDetails escapes the whole text once, splits
 * it on '\n' and hands each line to AddXamlLine, which picks at most one link per line and wraps
 * the text around it in Run elements. The Format helpers fill the tag templates with the invariant
 * culture.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;
    using System.Globalization;
    using System.Security;
    using System.Text;
    using System.Text.RegularExpressions;

    internal class ContactInformationParser : IContactInformationParser
    {
        private const char LineBreak = '\n';

        private const string XamlLineBreak = "<LineBreak/>";

        private const string XamlTextBlockEnd = "</TextBlock>";

        private const string RunTag = "<Run Text='{0}'/>";

        private const string XamlTextBlockStart = "<TextBlock TextWrapping='Wrap' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>";

        /// <summary>
        /// Doubled braces are literal braces for string.Format, so the output holds the binding
        /// {Binding LinkCommand} and '{0}' appears twice to fill both the parameter and the visible
        /// text.
        /// </summary>
        private const string HyperLinkEmailTag = "<Hyperlink Command='{{Binding LinkCommand}}' CommandParameter='mailto:{0}'>{0}</Hyperlink>";

        private const string HyperLinkTag = "<Hyperlink Command='{{Binding LinkCommand}}' CommandParameter='{0}'>{0}</Hyperlink>";

        /// <summary>
        /// Matching ignores case, so the letter classes also cover lower case.
        /// </summary>
        private static readonly Regex UrlRegex = new Regex(@"\b(?:(?:https?|ftp|file)://|www\.|ftp\.)[-A-Z0-9+&@#/%=~_|$?!:,.&amp;]*[A-Z0-9+&@#/%=~_|$&amp;]", RegexOptions.IgnoreCase);

        private static readonly Regex EmailRegex = new Regex(@"([\w\.\-]+)@([\w\-]+)((\.(\w){2,256})+)", RegexOptions.IgnoreCase);

        public string ParseDetails(string contactInformationDetails)
        {
            // Blank or whitespace-only input gives an empty string, not an empty TextBlock.
            if (string.IsNullOrWhiteSpace(contactInformationDetails))
            {
                return string.Empty;
            }

            // Escaping turns XML special characters into entities before any tag is added, so user
            // text cannot close or open elements. Braces are dropped so text put into Text or
            // CommandParameter attributes is not read as a XAML markup extension.
            var escapedDetails = SecurityElement.Escape(contactInformationDetails).Replace("{", string.Empty).Replace("}", string.Empty);
            var xamlBuilder = new StringBuilder(XamlTextBlockStart);

            foreach (var line in escapedDetails.Split(LineBreak))
            {
                AddXamlLine(xamlBuilder, line);
                // Every line, the last one included, is followed by a LineBreak element.
                xamlBuilder.Append(XamlLineBreak);
            }

            xamlBuilder.Append(XamlTextBlockEnd);
            return xamlBuilder.ToString();
        }

        private static void AddXamlLine(StringBuilder xamlBuilder, string line)
        {
            // A URL is looked for before an email, and only the first match is linked. For a line
            // "A LINK B" this gives Run "A ", the hyperlink, then Run " B".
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

            // A line with no link becomes a single Run, which is empty when the line is empty.
            xamlBuilder.Append(GetRunTag(line));
        }

        private static string GetXamlAfterLink(string line, string parsedLink)
        {
            var xamlAfterLink = line.IndexOf(parsedLink, StringComparison.OrdinalIgnoreCase) + parsedLink.Length;
            return GetRunTag(line.Substring(xamlAfterLink));
        }

        private static string GetXamlBeforeLink(string line, string parsedLink)
        {
            var xamlBeforeLink = line.IndexOf(parsedLink, StringComparison.OrdinalIgnoreCase);
            return GetRunTag(line.Remove(xamlBeforeLink));
        }

        private static string LookForUrl(string textToSearch)
        {
            var matchedValues = UrlRegex.Matches(textToSearch);
            return matchedValues.Count > 0 ? matchedValues[0].Value : string.Empty;
        }

        private static string LookForEmail(string textToSearch)
        {
            var matchedValues = EmailRegex.Matches(textToSearch);
            return matchedValues.Count > 0 ? matchedValues[0].Value : string.Empty;
        }

        private static string GetRunTag(string text)
        {
            return string.Format(CultureInfo.InvariantCulture, RunTag, text);
        }

        private static string GetHyperLinkTag(string content)
        {
            return string.Format(CultureInfo.InvariantCulture, HyperLinkTag, content);
        }

        private static string GetEmailLinkTag(string content)
        {
            return string.Format(CultureInfo.InvariantCulture, HyperLinkEmailTag, content);
        }
    }
}
