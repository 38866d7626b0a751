/*
 * Top-level data for a site's configuration sheet: site name, product name and version, company
 * logo, and the per-camera pages. The three strings must not be null or whitespace and the logo
 * must not be null, unlike CameraSheetData, whose snapshot is optional. Camera pages start as an
 * empty list and are added through SheetData after construction.
 */
namespace CameraCompanion.Sites.ConfigurationSheet
{
    using System.Collections.Generic;
    using System.Drawing;

    using Telvonex.Core.Contracts;

    public class SiteSheetData
    {
        private readonly string siteName;
        private readonly string productName;
        private readonly string productVersion;
        private readonly Image companyLogo;
        /// <summary>
        /// A List keeps insertion order, so pages appear in the order callers add them.
        /// </summary>
        private readonly IList<CameraSheetData> sheetData;

        public SiteSheetData(string siteName, string productName, string productVersion, Image companyLogo)
        {
            Parameter.RequiresNotNullOrWhiteSpace(siteName);
            Parameter.RequiresNotNullOrWhiteSpace(productName);
            Parameter.RequiresNotNullOrWhiteSpace(productVersion);
            Parameter.RequiresNotNull(companyLogo);

            this.siteName       = siteName;
            this.productName    = productName;
            this.productVersion = productVersion;
            this.companyLogo    = companyLogo;
            sheetData           = new List<CameraSheetData>();
        }

        public string ProductName => productName;

        public string ProductVersion => productVersion;

        public Image CompanyLogo => companyLogo;

        public string SiteName => siteName;

        public IList<CameraSheetData> SheetData => sheetData;
    }
}
