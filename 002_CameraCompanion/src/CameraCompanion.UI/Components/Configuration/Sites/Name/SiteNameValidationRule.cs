/*
 * Validates a proposed site name. It fails when the name is blank, contains a semicolon, or, once
 * trimmed, matches another site's name, and it records a resource message for the first check that
 * fails.
 */
using System.Linq;
using Telvonex.UI.Mvvm.Validation;
using Services.Components.Sites;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Components.Configuration.Sites.Name
{
    public class SiteNameValidationRule : IValidationRule
    {
        private const string Semicolon = @";";
        private readonly ISiteService siteService;

        public SiteNameValidationRule(ISiteService siteService)
        {
            this.siteService = siteService;
        }

        /// <summary>
        /// Set only on failure; a successful Validate leaves the previous message in place.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            // A value that is not a string becomes null and fails as empty.
            var name = value as string;
            if (string.IsNullOrWhiteSpace(name))
            {
                ErrorMessage = Resources.CreateSite_EmptySiteName;
                return false;
            }

            if (name.Contains(Semicolon))
            {
                ErrorMessage = Resources.CreateSite_SemicolonInSiteName;
                return false;
            }

            if (!IsUniqueSiteName(name.Trim()))
            {
                ErrorMessage = Resources.CreateSite_UniqueSiteName;
                return false;
            }

            return true;
        }

        private bool IsUniqueSiteName(string name)
        {
            // With sites "A" and "B" and current site "A", the name "B" fails while "A" and "C"
            // pass. The comparison is case-sensitive.
            return siteService.Sites.All(site => site.Name != name || siteService.CurrentSite.Name == name);
        }
    }
}
