/*
 * Validation rule for site names. It rejects blank names, names containing a semicolon, and names
 * already used by another site, in that order. ErrorMessage holds the message for the most recent
 * failure.
 */
using System.Linq;
using Telvonex.UI.Mvvm.Validation;

namespace CameraCompanion.Sites.Name.Private
{
    internal class SiteNameValidationRule : IValidationRule
    {
        private const string Semicolon = ";";

        private readonly ISiteService siteService;

        public SiteNameValidationRule(ISiteService siteService)
        {
            this.siteService = siteService;
        }

        /// <summary>
        /// Only written on failure, so after a successful validation it still holds the previous
        /// failure's message.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            var siteName = value as string;
            if (string.IsNullOrWhiteSpace(siteName))
            {
                ErrorMessage = Properties.Resources.CreateSite_EmptySiteName;
                return false;
            }

            // The semicolon check applies to the untrimmed text, so a semicolon anywhere fails.
            if (siteName.Contains(Semicolon))
            {
                ErrorMessage = Properties.Resources.CreateSite_SemicolonInSiteName;
                return false;
            }

            // Uniqueness is tested on the trimmed name, so " Garage" clashes with an existing
            // "Garage".
            if (!IsUniqueSiteName(siteName.Trim()))
            {
                ErrorMessage = Properties.Resources.CreateSite_UniqueSiteName;
                return false;
            }
            return true;
        }

        private bool IsUniqueSiteName(string name)
        {
            // Keeping the current site's own name is allowed. With sites "A" and "B" and "A"
            // current, "A" passes because the current name matches. "B" fails because site B
            // matches and the current name differs. The comparison is case-sensitive, so "b"
            // passes.
            return siteService.Sites.All(site => site.Name != name || siteService.CurrentSite.Name == name);
        }
    }
}
