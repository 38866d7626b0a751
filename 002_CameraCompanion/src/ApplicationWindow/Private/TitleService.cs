/*
 * Builds the main window title each time it is read, from the product name, the current site name
 * while the camera service is logged in, and the raw version string in brackets when that string
 * is not a plain numeric version.
 */
using System.Globalization;
using System.Text;
using CameraCompanion.Cameras;
using Common.Settings;
using CameraCompanion.Sites;

namespace CameraCompanion.ApplicationWindow.Private
{
    internal class TitleService : ITitleService
    {
        private const string TitleDelimiter = " - ";
        private readonly IProductNameSetting productName;
        private readonly ICameraService cameraService;
        private readonly ICurrentSite currentSite;
        private readonly IProductVersion productVersion;
        
        public TitleService(
            IProductNameSetting productName,
            ICameraService cameraService,
            ICurrentSite currentSite,
            IProductVersion productVersion)
        {
            this.productName = productName;
            this.cameraService = cameraService;
            this.currentSite = currentSite;
            this.productVersion = productVersion;
        }

        public string Title
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(this.productName.Value);

                // The site part appears only after login, e.g. "Product - SiteA". Logged out, the
                // title starts with just "Product".
                if (this.cameraService.IsLoggedIn)
                {
                    sb.Append(TitleDelimiter);
                    sb.Append(this.currentSite.Value.Name);
                }

                System.Version version;
                if (!System.Version.TryParse(productVersion.Value, out version))
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, " [{0}]", productVersion.Value));
                }

                return sb.ToString();
            }
        }
    }
}
