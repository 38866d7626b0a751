/*
 * Treats contact text as valid when it parses as XML once wrapped in a single root element. Plain
 * text and balanced markup pass, while a bare '&' or an unclosed tag such as "<b>x" fails, and
 * each failure is logged with the content and the parser error.
 */
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Logging;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal class ContactContentValidator : IContactContentValidator
    {
        private const string RootStart = "<root>";
        private const string RootEnd = "</root>";

        public bool IsValidContent(string content)
        {
            try
            {
                XDocument.Parse(RootStart + content + RootEnd);
            }
            catch (XmlException exception)
            {
                Log.Info("Content is not valid in XML. {0}, {1}", content, exception);
                return false;
            }
            return true;
        }
    }
}
