/*
 * Turns the update XML into a TelvonexUpdateInfo. The root Product element supplies the
 * LatestUpdate timestamp. Each ProductVersion element under the first ProductVersions element
 * becomes a ProductVersion with its version, release date and comma-separated languages. Malformed
 * XML, a missing element or an unparseable value is rethrown as a FormatException, which the
 * update service turns into an Error result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private.UpdateInfo
{
    internal class TelvonexUpdateInfoParser : ITelvonexUpdateInfoParser
    {
        /// <summary>
        /// Names of the expected elements and attributes; they carry no XML namespace, so elements
        /// inside a namespace would not match.
        /// </summary>
        private const string XmlProduct = "Product";
        private const string LatestUpdateAttributeName = "LatestUpdate";
        private const string XmlProductVersions = "ProductVersions";
        private const string XmlProductVersion = "ProductVersion";
        private const string XmlVersion = "Version";
        private const string XmlReleaseDate = "ReleaseDate";
        private const string XmlLanguages = "Languages";
        private const char LanguageSeparator = ',';

        public TelvonexUpdateInfo Parse(string updateInfoXml)
        {
            Parameter.RequiresNotNullOrWhiteSpace(updateInfoXml, "updateInfoXml");

            XDocument document;

            try
            {
                document = XDocument.Parse(updateInfoXml);
            }
            catch (XmlException ex)
            {
                // Wrapping keeps XmlException away from callers, which handle only
                // FormatException.
                throw new FormatException("Invalid XML format on the update information", ex);
            }

            var latestUpdate = GetLatestUpdate(document);
            var productVersions = GetProductVersions(document);

            return new TelvonexUpdateInfo(latestUpdate, productVersions);
        }

        private static DateTime GetLatestUpdate(XDocument document)
        {
            // Element checks only the root, so the document root itself must be named Product.
            var productElement = document.Element(XmlProduct);

            if (productElement == null)
            {
                throw new FormatException("Cannot find product element.");
            }

            var latestUpdateAttribute = productElement.Attribute(LatestUpdateAttributeName);

            if (latestUpdateAttribute == null)
            {
                throw new FormatException("Product element has no latest update attribute.");
            }

            DateTime latestUpdate;

            // Invariant culture keeps the result independent of the user's regional settings.
            if (!DateTime.TryParse(latestUpdateAttribute.Value, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out latestUpdate))
            {
                Log.Warn("Could not parse latest update: {0}", latestUpdateAttribute.Value);
                throw new FormatException("Unable to parse date time representing latest update.");
            }

            return latestUpdate;
        }

        private static IList<ProductVersion> GetProductVersions(XDocument document)
        {
            // Unlike the root lookup, this searches the whole document and takes the first
            // ProductVersions element in document order; Descendants below also picks up
            // ProductVersion elements nested at any depth inside it.
            var productVersionsElement = document.Descendants(XmlProductVersions).FirstOrDefault();

            if (productVersionsElement == null)
            {
                throw new FormatException("Cannot find product versions element.");
            }

            var productVersions = productVersionsElement.Descendants(XmlProductVersion);

            try
            {
                // ToList runs the query inside the try, so parse exceptions thrown while
                // enumerating reach the handlers below. A missing Version or ReleaseDate becomes
                // null and Parse throws ArgumentNullException; for versions, 1.2.3 parses, 1 fails
                // with ArgumentException, 1.-2 with ArgumentOutOfRangeException and 1.x with
                // FormatException.
                return (from productVersionElement in productVersions
                        let version = GetAttributeValue(productVersionElement.Attribute(XmlVersion))
                        let releaseDate = GetAttributeValue(productVersionElement.Attribute(XmlReleaseDate))
                        let languages = GetAttributeValue(productVersionElement.Attribute(XmlLanguages))
                        select new ProductVersion(Version.Parse(version),
                            DateTime.Parse(releaseDate, CultureInfo.InvariantCulture), ParseLanguages(languages)))
                    .ToList();
            }
            catch (ArgumentNullException ex)
            {
                throw new FormatException("Version or release date is null.", ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new FormatException("At least one component in version is less than zero.", ex);
            }
            catch (ArgumentException ex)
            {
                // Only the remaining ArgumentException cases reach this handler, since the two
                // derived types above are caught first.
                throw new FormatException("Version has fewer than two or more than four version components.", ex);
            }
            catch (FormatException ex)
            {
                // A FormatException from ParseLanguages for a missing Languages attribute is also
                // caught here and rewrapped.
                throw new FormatException(
                    "Either at least one component in version is not an integer, " +
                    "or release date does not contain a valid string representation of a date and time.", ex);
            }
            catch (OverflowException ex)
            {
                throw new FormatException(
                    "At least one component in version represents a number that is greater than max value.", ex);
            }
        }

        private static IList<string> ParseLanguages(string languages)
        {
            if (string.IsNullOrWhiteSpace(languages))
            {
                throw new FormatException("Missing languages attribute.");
            }

            // Entries are not trimmed and empty ones are kept, so "de, en" yields "de" and " en",
            // and the service's Contains matches only exact codes.
            var languageList = languages.Split(LanguageSeparator);
            return languageList;
        }

        private static string GetAttributeValue(XAttribute attribute)
        {
            if (attribute == null)
            {
                // Null stands for a missing attribute and is passed on to the parse calls.
                return null;
            }

            return attribute.Value;
        }
    }
}
